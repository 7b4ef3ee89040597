<%@ Page Title="Chapas por bloco" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="eletrobundle.aspx.cs" Inherits="Zaltator.eletrobundle" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Chapas do bloco por material <asp:Label ID="lbl" runat="server" /></h3>
        <p>Bloco: <asp:TextBox ID="numerobloco" runat="server" Width="80" />
            <asp:UpdatePanel ID="upbotao" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btndf" runat="server" Text="Gerar" OnClick="gerark" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                    <asp:BoundField DataField="MATERIAL" HeaderText="Material" />
                    <asp:BoundField DataField="QTDCHAPAS" HeaderText="Chapas" />
                    <asp:BoundField DataField="M2" HeaderText="M2" />
                    <asp:BoundField DataField="UNIDADES" HeaderText="Unidades" />
                    <asp:BoundField DataField="M3" HeaderText="M3" />
                    <asp:BoundField DataField="CUSTO" HeaderText="Custo" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT COUNT(IDLOTE) QTDCHAPAS, NUMBLORIGEM, DESCRICAOLOTE MATERIAL, MIN(CUSTOPRODUCAO) CUSTO, SUM(QUANTIDADELIQUIDA) M2, COUNT(IDLOTE) UNIDADES, 0 M3 FROM ZLOTEPRDCOMPL(NOLOCK) WHERE NUMBLORIGEM=@numerobloco AND CODCOLIGADA=@codcoligada AND DESCRICAOLOTE LIKE 'CHAPA%' GROUP BY DESCRICAOLOTE, NUMBLORIGEM ORDER BY DESCRICAOLOTE">
            <SelectParameters><asp:ControlParameter Name="numerobloco" ControlID="numerobloco" PropertyName="Text" /><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

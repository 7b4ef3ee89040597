<%@ Page Title="Serrada" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="movedit.aspx.cs" Inherits="Zaltator.movedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Serrada <%: Request.QueryString["order"] %></h3>
        <p><asp:Button ID="btngeranft" runat="server" Text="Gerar NFT" OnClick="geranft" /></p>
        <h4>Blocos</h4>
        <asp:UpdatePanel ID="updatepanel10" runat="server" UpdateMode="Conditional" OnDataBinding="updatepanel10_DataBinding"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="RGLOTE" HeaderText="Bloco" />
                    <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                    <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremovebloco" runat="server" Text="Remover" CommandArgument='<%# Eval("IDLOTE") %>' OnClick="removebloco" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <h4>Consumo</h4>
        <p>Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" /></p>
        <asp:UpdatePanel ID="updatepanelbutton1" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional" OnDataBinding="UpdatePanel1_DataBinding"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsConsumo" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                    <asp:BoundField DataField="EFETIVADO" HeaderText="Efetivado" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremoveitem" runat="server" Text="Remover" CommandArgument='<%# Eval("IDATVORDEMMATERIAPRIMA") %>' OnClick="removeitem" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT K.IDLOTE, Z.RGLOTE, Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA FROM ZKITEMMP K(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=K.IDLOTE AND Z.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsConsumo_Selecting"
            SelectCommand="SELECT M.IDATVORDEMMATERIAPRIMA, T.CODIGOPRD, T.NOMEFANTASIA, M.QUANTIDADE, M.EFETIVADO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

<%@ Page Title="Defeitos por material" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="vincdef.aspx.cs" Inherits="Zaltator.vincdef" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Defeitos por material</h3>
        <p>Material: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsMat" DataTextField="DESCRICAO" DataValueField="CODTB4" />
            Defeito: <asp:DropDownList ID="DropDownList2" runat="server" DataSourceID="dsDefeitos" DataTextField="DESCRICAO" DataValueField="CODDEFEITO" />
            <asp:Button ID="Button1" runat="server" Text="Vincular" OnClick="Vinc_Click" /> <a href="defpage.aspx">Defeitos</a></p>
        <asp:UpdatePanel ID="UpdatePanelItens" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsVinculos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true" OnRowCommand="GridView1_RowCommand">
                <Columns>
                    <asp:BoundField DataField="MATERIAL" HeaderText="Material" />
                    <asp:BoundField DataField="DEFEITO" HeaderText="Defeito" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btndel" runat="server" Text="Desvincular" CommandName="Dela" CommandArgument='<%# Eval("CODMATERIAL") + ";" + Eval("CODDEFEITO") %>' />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsVinculos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT V.CODMATERIAL, V.CODDEFEITO, (SELECT TOP 1 DESCRICAO FROM TTB4(NOLOCK) WHERE CODTB4=V.CODMATERIAL) MATERIAL, D.DESCRICAO DEFEITO FROM ZSDVINCDEF V(NOLOCK) LEFT JOIN ZSDDEFEITO D(NOLOCK) ON D.CODDEFEITO=V.CODDEFEITO ORDER BY 3, 4" />
        <asp:SqlDataSource ID="dsMat" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODTB4, DESCRICAO FROM TTB4(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsDefeitos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODDEFEITO, DESCRICAO FROM ZSDDEFEITO(NOLOCK) ORDER BY DESCRICAO" />
    </form>
</asp:Content>

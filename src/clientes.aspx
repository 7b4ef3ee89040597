<%@ Page Title="Consulta de produtos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="clientes.aspx.cs" Inherits="Zaltator.clientes" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Consulta de produtos <asp:Label ID="lbl" runat="server" /></h3>
        <p>Nome: <input type="text" name="input_nome" id="input_nome" /> Código: <input type="text" name="input_pais" id="input_pais" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnbuscacustomer_Click" />
            <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='clientes.aspx'; return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="connection34" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Id"><ItemTemplate><a href="prodedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("IDPRD").ToString()) %>"><%# Eval("IDPRD") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="CODUNDCONTROLE" HeaderText="Unidade" />
                <asp:BoundField DataField="SALDOGERALFISICO" HeaderText="Saldo" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="connection34" runat="server"
            SelectCommand="SELECT IDPRD, CODIGOPRD, NOMEFANTASIA, CODUNDCONTROLE, SALDOGERALFISICO FROM TPRD(NOLOCK) WHERE CODCOLIGADA IN (0,@codcoligada) ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

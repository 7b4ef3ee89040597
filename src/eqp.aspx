<%@ Page Title="Equipamentos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="eqp.aspx.cs" Inherits="Zaltator.eqp" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Equipamentos" /></h3>
        <p>Código: <input type="text" name="input_pedido" id="input_pedido" />
            Descrição: <input type="text" name="input_data" id="input_data" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
            <asp:Button ID="Button1" runat="server" Text="Limpar" OnClick="limpa" />
            <asp:Button ID="Button4" runat="server" Text="Novo" OnClientClick="location.href='eqpedit.aspx?id=-1'; return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate><a href="eqpedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("CODIGO").ToString()) %>"><%# Eval("CODIGO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODEQUIPAMENTO CODIGO, DSCEQUIPAMENTO DESCRICAO FROM KEQUIPAMENTO(NOLOCK) WHERE CODCOLIGADA= @codcoligada">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

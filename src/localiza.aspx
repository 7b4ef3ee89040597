<%@ Page Title="Localizações" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="localiza.aspx.cs" Inherits="Zaltator.localiza" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Localizações <asp:Label ID="Label1" runat="server" /></h3>
        <p>Código: <input type="text" name="input_pedido" id="input_pedido" />
            Descrição: <input type="text" name="input_data" id="input_data" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
            <asp:Button ID="Button1" runat="server" Text="Limpar" OnClick="limpa" />
            <asp:Button ID="Button4" runat="server" Text="Nova" OnClientClick="location.href='localizaedit.aspx'; return false;" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate>
                    <a href='localizaedit.aspx?codigo=<%# HttpUtility.UrlEncode(Eval("CODIGO").ToString()) %>'><%# Eval("CODIGO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 20 CODLOCALIZACAO CODIGO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

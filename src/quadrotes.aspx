<%@ Page Title="Quadrotes" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="quadrotes.aspx.cs" Inherits="Zaltator.quadrotes" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Quadrotes" /></h3>
        <p>Código ou descrição: <input type="text" name="input_data" id="input_data" value="<%: Request.Form["input_data"] %>" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" />
            <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='quadrotes.aspx'; return false;" />
            <input type="button" value="Novo quadrote" onclick="location.href = 'quadedit.aspx?id=-1'" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate><a href="quadedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("ID").ToString()) %>"><%# Eval("CODIGO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:TemplateField><ItemTemplate>
                    <asp:Button ID="btndel" runat="server" Text="Excluir" CommandArgument='<%# Eval("ID") %>' OnClick="delete" OnClientClick="return confirm('Excluir o quadrote ?');" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT ID, CODIGO, DESCRICAO FROM ZZALTATOR405(NOLOCK) WHERE TIPO='Q' AND CODCOLIGADA=@CODCOLIGADA AND (CODIGO LIKE '%'+@FILTRO+'%' OR DESCRICAO LIKE '%'+@FILTRO+'%') ORDER BY CODIGO">
            <SelectParameters>
                <asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" />
                <asp:FormParameter Name="FILTRO" FormField="input_data" DefaultValue="" ConvertEmptyStringToNull="false" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

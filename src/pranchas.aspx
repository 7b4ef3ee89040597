<%@ Page Title="Pranchas" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="pranchas.aspx.cs" Inherits="Zaltator.pranchas" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Pranchas" /></h3>
        <p>Código: <asp:TextBox ID="filtro" runat="server" /> Descrição: <asp:TextBox ID="filtro2" runat="server" />
            <asp:Button ID="btnfiltro" runat="server" Text="Buscar" />
            <input type="button" value="Nova prancha" onclick="location.href = 'pranchaedit.aspx?id=-1'" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Código"><ItemTemplate><a href="pranchaedit.aspx?id=<%# HttpUtility.UrlEncode(Eval("ID").ToString()) %>"><%# Eval("CODIGO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:TemplateField><ItemTemplate>
                    <asp:Button ID="btndel" runat="server" Text="Excluir" CommandArgument='<%# Eval("ID") %>' OnClick="delete" OnClientClick="return confirm('Excluir a prancha ?');" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT ID, CODIGO, DESCRICAO FROM ZZALTATOR405(NOLOCK) WHERE TIPO='P' AND CODCOLIGADA=@CODCOLIGADA AND CODIGO LIKE '%'+@CODIGO+'%' AND DESCRICAO LIKE '%'+@DESCRICAO+'%' ORDER BY CODIGO">
            <SelectParameters>
                <asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" />
                <asp:ControlParameter Name="CODIGO" ControlID="filtro" PropertyName="Text" ConvertEmptyStringToNull="false" />
                <asp:ControlParameter Name="DESCRICAO" ControlID="filtro2" PropertyName="Text" ConvertEmptyStringToNull="false" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

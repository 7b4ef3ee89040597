<%@ Page Title="Carregamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cargamedet.aspx.cs" Inherits="Zaltator.cargamedet" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Carregamento - Pedido <asp:Label ID="lbl" runat="server" /></h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsCargaDetalhe">
            <ItemTemplate>
                <p>Pedido: <%# Eval("NUMEROMOV") %> | Tipo: <%# Eval("CODTMV") %> | Emissão: <%# Eval("DATAEMISSAO", "{0:dd/MM/yyyy}") %> | Status: <%# Eval("STATUS") %></p>
                <p>Cliente: <%# Eval("CODCFO") %> - <%# Eval("CLIENTE") %> | Itens: <%# Eval("ITENS") %></p>
            </ItemTemplate>
        </asp:FormView>
        <asp:Button ID="btnitens" runat="server" Text="Itens" OnClick="btnItens_Click" />
        <h4 id="H1" runat="server">Fotos do carregamento</h4>
        <div id="imgcarga" runat="server"></div>
        <p><asp:FileUpload ID="FileUpload1" runat="server" multiple="multiple" accept="image/*" />
            <asp:Button ID="UploadButton" runat="server" Text="Enviar fotos" OnClick="UploadButton_Click" /></p>
        <asp:SqlDataSource ID="dsCargaDetalhe" runat="server" OnSelecting="dsCargaDetalhe_Selecting"
            SelectCommand="SELECT M.NUMEROMOV, M.CODTMV, M.DATAEMISSAO, M.STATUS, M.CODCFO, F.NOMEFANTASIA CLIENTE, (SELECT COUNT(*) FROM TITMMOV(NOLOCK) WHERE IDMOV=M.IDMOV AND CODCOLIGADA=M.CODCOLIGADA) ITENS FROM TMOV M(NOLOCK) LEFT JOIN FCFO F(NOLOCK) ON F.CODCOLIGADA=M.CODCOLCFO AND F.CODCFO=M.CODCFO WHERE M.IDMOV = @idmov AND M.CODCOLIGADA = @codcoligada">
            <SelectParameters>
                <asp:Parameter Name="idmov" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

<%@ Page Title="Consumo por ficha técnica" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listaficha.aspx.cs" Inherits="Zaltator.listaficha" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <h3>Serrada <%: Request.QueryString["order"] %> - Consumo</h3>
        <p>Produto: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsCombo" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" /></p>
        <p>Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" /></p>
        <asp:Button ID="btninsere" runat="server" Text="Apontar" OnClick="insereitem" />
        <asp:Button ID="Button1" runat="server" Text="Fechar" OnClientClick="window.close(); return false;" />
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT T.IDPRD, T.NOMEFANTASIA FROM KCOMPONENTE K(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRODUTO AND T.CODCOLIGADA=K.CODCOLIGADA WHERE K.OBRIGASERMATERIAPRIMA=0 AND K.CODCOLIGADA=@CODCOLIGADA AND K.CODESTRUTURA IN (SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=K.CODCOLIGADA) ORDER BY T.NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

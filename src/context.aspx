<%@ Page Title="Coligada" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="context.aspx.cs" Inherits="Zaltator.context" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <p>Coligada:
            <asp:DropDownList ID="codcoligada" runat="server" DataSourceID="dsColigadas" DataTextField="NOME" DataValueField="CODCOLIGADA"
                AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="codcoligada_SelectedIndexChanged">
                <asp:ListItem Text="Selecione" Value="" />
            </asp:DropDownList>
        </p>
        <p>Filial:
            <asp:DropDownList ID="codfilial" runat="server" DataSourceID="dsFiliais" DataTextField="NOME" DataValueField="CODFILIAL" />
        </p>
        <input type="button" id="btnconfirma" value="Confirmar"
            onclick="location.href = 'Default.aspx?colig=' + $('#codcoligada').val() + '&codfilial=' + $('#codfilial').val();" />
        <asp:SqlDataSource ID="dsColigadas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCOLIGADA, CAST(CODCOLIGADA AS VARCHAR)+' - '+NOME NOME FROM GCOLIGADA(NOLOCK) ORDER BY CODCOLIGADA" />
        <asp:SqlDataSource ID="dsFiliais" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODFILIAL, CAST(CODFILIAL AS VARCHAR)+' - '+NOME NOME FROM GFILIAL(NOLOCK) WHERE CODCOLIGADA = @codcoligada ORDER BY CODFILIAL">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

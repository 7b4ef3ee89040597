<%@ Page Title="Custo do acabado" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="RegistraCustoAcabado.aspx.cs" Inherits="Zaltator.regcusto" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Registro do custo do acabado <asp:Label ID="lbl" runat="server" /></h3>
        <p>Mês: <asp:DropDownList ID="mes" runat="server">
                <asp:ListItem Value="1">Janeiro</asp:ListItem><asp:ListItem Value="2">Fevereiro</asp:ListItem><asp:ListItem Value="3">Março</asp:ListItem>
                <asp:ListItem Value="4">Abril</asp:ListItem><asp:ListItem Value="5">Maio</asp:ListItem><asp:ListItem Value="6">Junho</asp:ListItem>
                <asp:ListItem Value="7">Julho</asp:ListItem><asp:ListItem Value="8">Agosto</asp:ListItem><asp:ListItem Value="9">Setembro</asp:ListItem>
                <asp:ListItem Value="10">Outubro</asp:ListItem><asp:ListItem Value="11">Novembro</asp:ListItem><asp:ListItem Value="12">Dezembro</asp:ListItem>
            </asp:DropDownList>
            Ano: <asp:DropDownList ID="ano" runat="server" DataSourceID="SqlDataSource1" DataTextField="ANO" DataValueField="ANO" />
            <asp:DropDownList ID="dpTemplate" runat="server" DataSourceID="dsTabela" DataTextField="CODIGOTABELA" DataValueField="CODIGOTABELA" Visible="false" /></p>
        <asp:UpdatePanel ID="upbotao" runat="server"><ContentTemplate>
            <asp:Button ID="btndf" runat="server" Text="Registrar custo" OnClick="gerark" OnClientClick="$('#barra1, #barra2').css('width', '0%');" />
        </ContentTemplate></asp:UpdatePanel>
        <div id="divbarra" style="display:none">Custo das matérias-primas
            <div style="width:500px; background:#eee"><div id="barra1" class="progress-bar progress-bar-animated" style="width:0%; height:16px; background:#4a8"></div></div></div>
        <div id="divbarra2" style="display:none">Movimentos de entrada
            <div style="width:500px; background:#eee"><div id="barra2" class="progress-bar" style="width:0%; height:16px; background:#48a"></div></div></div>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT YEAR(GETDATE())-N ANO FROM (VALUES (0),(1),(2),(3),(4),(5)) T(N) ORDER BY 1 DESC" />
        <asp:SqlDataSource ID="dsTabela" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT CODIGOTABELA FROM ZZALTATOR101B(NOLOCK) ORDER BY CODIGOTABELA" />
    </form>
</asp:Content>

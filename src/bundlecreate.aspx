<%@ Page Title="Novo cavalete" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="bundlecreate.aspx.cs" Inherits="Zaltator.bundlecreate" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Novo cavalete <a href="bundles.aspx">Cavaletes</a></h3>
        <p>Cavalete: <asp:TextBox ID="codcavalete" runat="server" MaxLength="20" Width="100" />
            Peso bruto: <asp:TextBox ID="pesobruto" runat="server" Width="70" Text="0" /> Peso líquido: <asp:TextBox ID="pesoliquido" runat="server" Width="70" Text="0" />
            Qualidade: <asp:DropDownList ID="codclassificacao2" runat="server" DataSourceID="dsQualidade" DataTextField="DESCRICAO" DataValueField="CODCLASSIFICACAO" />
            Localização: <asp:DropDownList ID="codloccavalete" runat="server" DataSourceID="dsLocal" DataTextField="DESCRICAO" DataValueField="CODLOCALIZACAO" />
            <a href="#" onclick="window.open('listaloccavaletes.aspx', 'local', 'width=600,height=500'); return false;">Locais</a></p>
        <p>Observação: <input id="observacao" size="60" /></p>
        <p><input type="button" value="Chapas livres" onclick="window.open('listslabs.aspx', 'chapas', 'width=900,height=600');" />
            Chapa: <input id="rgchapa" size="10" /> <input type="button" value="Adicionar" onclick="buscachapa();" />
            <input type="button" value="Gravar cavalete" onclick="grava(true);" /> <span id="totais"></span></p>
        <table id="chapas" class="table"><thead><tr><th>Chapa</th><th>Material</th><th>M2</th><th>Cavalete</th><th></th></tr></thead><tbody></tbody></table>
        <asp:SqlDataSource ID="dsLocal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsLocal_Selecting"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsQualidade" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODCLASSIFICACAO, DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) ORDER BY DESCRICAO" />
    </form>
    <script src="bundle.js"></script>
</asp:Content>

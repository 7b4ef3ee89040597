<%@ Page Title="Cavalete" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="bundleprod.aspx.cs" Inherits="Zaltator.bundleprod" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Cavalete <asp:Label ID="lbl" runat="server" /> <a id="A1" runat="server" href="bundles.aspx">Detalhe</a></h3>
        <p>Cavalete: <input id="codcavalete" size="12" /> Peso bruto: <input id="pesobruto" size="8" /> Peso líquido: <input id="pesoliquido" size="8" />
            Qualidade: <select id="codclassificacao2"></select> Localização: <input id="codloccavalete" size="8" />
            <a href="#" onclick="window.open('listaloccavaletes.aspx', 'local', 'width=600,height=500'); return false;">Locais</a></p>
        <p>Observação: <input id="observacao" size="60" /></p>
        <p><input type="button" value="Chapas livres" onclick="window.open('listslabs.aspx', 'chapas', 'width=900,height=600');" />
            Chapa: <input id="rgchapa" size="10" /> <input type="button" value="Adicionar" onclick="buscachapa();" />
            <asp:Button ID="Button1" runat="server" Text="Gravar cavalete" OnClientClick="grava(false); return false;" />
            <asp:Button ID="Button4" runat="server" Text="Novo cavalete" OnClientClick="location.href='bundlecreate.aspx'; return false;" /> <span id="totais"></span></p>
        <table id="chapas" class="table"><thead><tr><th>Chapa</th><th>Material</th><th>M2</th><th>Cavalete</th><th></th></tr></thead><tbody></tbody></table>
    </form>
    <script src="bundle.js"></script>
    <script>
        // enche ou esvazia um cavalete existente: a chapa de outro cavalete passa para este ao gravar
        var cav = new URLSearchParams(location.search).get('bundle') || '', key = JSON.stringify({ CODCAVALETE: cav, CODCOLIGADA: '@CODCOLIGADA' });
        $('#lbl').text(cav); $('#A1').attr('href', 'bundledet.aspx?bundle=' + encodeURIComponent(cav)); $('#codcavalete').val(cav).prop('readonly', true);
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZCLASSIFICACAO', campos: 'CODCLASSIFICACAO, DESCRICAO' }, function (q) {
            $.each(q, function (i, e) { $('#codclassificacao2').append($('<option>').val(e.CODCLASSIFICACAO).text(e.DESCRICAO)); });
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZCAVALETE', campos: 'PESOBRUTO, PESOLIQUIDO, CODCLASSIFICACAO, CODLOCCAVALETE, OBSERVACAO', key: key }, function (r) {
                if (!r.length) return;
                $('#pesobruto').val(r[0].PESOBRUTO); $('#pesoliquido').val(r[0].PESOLIQUIDO); $('#codclassificacao2').val(r[0].CODCLASSIFICACAO);
                $('#codloccavalete').val(r[0].CODLOCCAVALETE); $('#observacao').val(r[0].OBSERVACAO);
            });
        });
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZLOTEPRDCOMPL', campos: 'IDLOTE, RGLOTE, DESCRICAOLOTE, QUANTIDADELIQUIDA, CODCAVALETE', key: key, ordem: 'RGLOTE' }, adicionachapas);
    </script>
</asp:Content>

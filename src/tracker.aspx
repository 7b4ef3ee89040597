<%@ Page Title="Rastreamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="tracker.aspx.cs" Inherits="Zaltator.tracker" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Rastreamento do lote <asp:Label ID="lbl" runat="server" /></h3>
        <p>Lote: <input id="rglote" size="12" /> <input type="button" value="Buscar" onclick="busca();" /></p>
        <p id="cabecalho"></p>
        <h4>Movimentos</h4>
        <table class="table" id="movimentos">
            <thead><tr><th>Movimento</th><th>Tipo</th><th>Emissão</th><th>Cliente/fornecedor</th><th>Quantidade</th><th>Status</th></tr></thead>
            <tbody></tbody>
        </table>
        <h4>Cargas</h4>
        <table class="table" id="cargas">
            <thead><tr><th>Carga</th><th>Carregamento</th><th>Cliente</th><th>Pedido</th></tr></thead>
            <tbody></tbody>
        </table>
    </form>
    <script>
        function sql(s, p, f) { $.getJSON('singledit.aspx', $.extend({ get: 'getquerysql', sql: s }, p), f); }
        function data(v) { return v ? new Date(parseInt(v.substr(6))).toLocaleString('pt-BR') : ''; }
        function busca() {
            var rg = $('#rglote').val();
            $('#lbl').text(rg); $('#cabecalho').empty(); $('#movimentos tbody, #cargas tbody').empty();
            if (!rg) return;
            sql('lote', { rglote: rg }, function (r) {
                if (!r.length) { $('#cabecalho').text('Lote não encontrado.'); return; }
                $('#cabecalho').text(r[0].DESCRICAOLOTE + ' | Quantidade: ' + r[0].QUANTIDADELIQUIDA + ' | Localização: ' + (r[0].CODLOCALIZACAO || '') + ' | Status: ' + (r[0].STATUS || ''));
            });
            sql('movimentoslote', { rglote: rg }, function (r) {
                $.each(r, function (i, m) {
                    $('#movimentos tbody').append($('<tr>').append(
                        $('<td>').append($('<a href="#">').text(m.NUMEROMOV).click(function () { window.open('detmovprd.aspx?idmov=' + m.IDMOV, '_blank', 'width=900,height=600'); return false; })),
                        $('<td>').text(m.CODTMV + ' - ' + (m.NOMETMV || '')), $('<td>').text(data(m.DATAEMISSAO)), $('<td>').text(m.CODCFO || ''), $('<td>').text(m.QUANTIDADE2), $('<td>').text(m.STATUS)));
                });
            });
            sql('cargaslote', { rglote: rg }, function (r) {
                $.each(r, function (i, c) {
                    $('#cargas tbody').append($('<tr>').append($('<td>').append($('<a>').attr('href', 'trackship.aspx?idcarga=' + c.IDCARGA).text(c.IDCARGA)),
                        $('<td>').text(data(c.RECCREATEDON)), $('<td>').text(c.CLIENTE || ''), $('<td>').text(c.NUMEROMOV)));
                });
            });
        }
        $(function () { $('#rglote').val(new URLSearchParams(location.search).get('lote') || ''); busca(); });
    </script>
</asp:Content>

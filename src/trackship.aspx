<%@ Page Title="Embarques" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="trackship.aspx.cs" Inherits="Zaltator.trackship" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Embarque <asp:Label ID="lbl" runat="server" /></h3>
        <p>Carga: <input id="idcarga" size="8" /> <input type="button" value="Buscar" onclick="busca();" /></p>
        <p id="cabecalho"></p>
        <h4>Lotes</h4>
        <table class="table" id="lotes">
            <thead><tr><th>Pedido</th><th>Item</th><th>Lote</th><th>Material</th><th>Quantidade</th><th>Situação do pedido</th></tr></thead>
            <tbody></tbody>
        </table>
        <h4>Notas fiscais</h4>
        <table class="table" id="notas">
            <thead><tr><th>Nota</th><th>Tipo</th><th>Emissão</th><th>Pedido</th><th></th></tr></thead>
            <tbody></tbody>
        </table>
    </form>
    <script>
        function sql(s, p, f) { $.getJSON('singledit.aspx', $.extend({ get: 'getquerysql', sql: s }, p), f); }
        function data(v) { return v ? new Date(parseInt(v.substr(6))).toLocaleString('pt-BR') : ''; }
        function busca() {
            var id = parseInt($('#idcarga').val());
            $('#lbl').text(id || ''); $('#cabecalho').empty(); $('#lotes tbody, #notas tbody').empty();
            if (!id) return;
            sql('carga', { idcarga: id }, function (r) {
                if (!r.length || !r[0].DATA) { $('#cabecalho').text('Carga não encontrada.'); return; }
                $('#cabecalho').text('Cliente: ' + r[0].CODCFO + ' - ' + r[0].CLIENTE + ' | Carregamento: ' + data(r[0].DATA) + ' | Veículo: ' + (r[0].VEICULO || '') + ' ' + (r[0].PLACA || '') + ' | Usuário: ' + r[0].USUARIO);
            });
            sql('lotescarga', { idcarga: id }, function (r) {
                $.each(r, function (i, l) {
                    $('#lotes tbody').append($('<tr>').append($('<td>').text(l.NUMEROMOV), $('<td>').text(l.NSEQITMMOV), $('<td>').text(l.RGLOTE), $('<td>').text(l.DESCRICAOLOTE),
                        $('<td>').text(l.QUANTIDADELIQUIDA), $('<td>').text(l.STATUS == 'F' ? 'Faturado/concluído' : 'Em aberto')));
                });
            });
            sql('notascarga', { idcarga: id }, function (r) {
                $.each(r, function (i, n) {
                    $('#notas tbody').append($('<tr>').append($('<td>').text(n.NUMEROMOV), $('<td>').text(n.CODTMV), $('<td>').text(data(n.DATAEMISSAO)), $('<td>').text(n.PEDIDO),
                        $('<td>').append($('<a>').attr('href', 'vincdocpos.aspx?numeromov=' + n.NUMEROMOV).text('Documentos'))));
                });
            });
        }
        $(function () { $('#idcarga').val(new URLSearchParams(location.search).get('idcarga') || ''); busca(); });
    </script>
</asp:Content>

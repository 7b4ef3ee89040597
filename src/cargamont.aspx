<%@ Page Title="Montagem de carga" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cargamont.aspx.cs" Inherits="Zaltator.cargamont" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Montagem de carga <span id="numcarga"></span></h3>
        <input type="hidden" id="idcarga" />
        <p>Cliente: <select id="codcfo"><option value="">Selecione</option></select>
            Veículo: <select id="idveiculo"><option value="">-</option></select>
            Motorista: <input id="idmotorista" size="6" />
            Placa 1: <input id="placa1" size="8" /> Placa 2: <input id="placa2" size="8" />
            Transportadora: <input id="codtra" size="10" /></p>
        <h4>Lotes dos pedidos do cliente</h4>
        <table class="table" id="lotes">
            <thead><tr><th></th><th>Pedido</th><th>Item</th><th>Lote</th><th>Material</th><th>Quantidade</th><th>Carga</th></tr></thead>
            <tbody></tbody>
        </table>
        <p><input type="button" id="btngravar" value="Gravar carga" onclick="gravar();" />
            <input type="button" value="Nova carga" onclick="abrir('');" /></p>
        <h4>Cargas do cliente</h4>
        <p>E-mail para: <input id="destinatarios" size="40" /></p>
        <table class="table" id="cargas">
            <thead><tr><th>Carga</th><th>Data</th><th>Pedidos</th><th>Lotes</th><th>Quantidade</th><th>Veículo</th><th></th></tr></thead>
            <tbody></tbody>
        </table>
    </form>
    <script>
        var coligada = '<%= Session["codcoligada"] %>';
        function sql(s, p, f) { $.getJSON('singledit.aspx', $.extend({ get: 'getquerysql', sql: s }, p), f); }
        function ws(metodo, dados, f) { $.post('webservices.asmx/' + metodo, dados, function (x) { f($(x).find('string').text()); }); }
        function lotes() {
            var cfo = $('#codcfo').val(), carga = $('#idcarga').val() || '0';
            $('#lotes tbody').empty();
            if (!cfo) return;
            sql('lotespedidos', { codcfo: cfo, idcarga: parseInt(carga) || 0 }, function (r) {
                $.each(r, function (i, l) {
                    $('#lotes tbody').append($('<tr>').append(
                        $('<td>').append($('<input type="checkbox" class="lote">').prop('checked', l.IDCARGA != null).data(l)),
                        $('<td>').text(l.NUMEROMOV), $('<td>').text(l.NSEQITMMOV), $('<td>').text(l.RGLOTE), $('<td>').text(l.DESCRICAOLOTE),
                        $('<td>').text(l.QUANTIDADE2), $('<td>').text(l.IDCARGA || '')));
                });
            });
        }
        function cargas() {
            var cfo = $('#codcfo').val();
            $('#cargas tbody').empty();
            if (!cfo) return;
            sql('cargascliente', { codcfo: cfo }, function (r) {
                $.each(r, function (i, c) {
                    $('#cargas tbody').append($('<tr>').append(
                        $('<td>').text(c.IDCARGA), $('<td>').text(new Date(parseInt(c.DATA.substr(6))).toLocaleString('pt-BR')), $('<td>').text(c.PEDIDOS),
                        $('<td>').text(c.LOTES), $('<td>').text(c.QUANTIDADE), $('<td>').text(c.IDVEICULO || ''),
                        $('<td>').append(
                            $('<input type="button" value="Abrir">').click(function () { abrir(c); }),
                            $('<input type="button" value="Romaneio">').click(function () { window.open('cargarom.aspx?idcarga=' + c.IDCARGA, '_blank'); }),
                            $('<input type="button" value="Enviar e-mail">').click(function () { email(c.IDCARGA); }),
                            $('<input type="button" value="Faturar">').click(function () { faturar(c.IDCARGA); }),
                            $('<input type="button" value="Excluir">').click(function () { excluir(c.IDCARGA); }))));
                });
            });
        }
        function abrir(c) {
            $('#idcarga').val(c ? c.IDCARGA : ''); $('#numcarga').text(c ? c.IDCARGA : '');
            $('#idveiculo').val(c ? c.IDVEICULO || '' : ''); $('#idmotorista').val(c ? c.IDMOTORISTA || '' : '');
            $('#placa1').val(c ? c.PLACA1 || '' : ''); $('#placa2').val(c ? c.PLACA2 || '' : ''); $('#codtra').val(c ? c.CODTRA || '' : '');
            lotes();
        }
        function gravar() {
            var xml = '<NewDataSet>';
            $('.lote:checked').each(function () {
                var l = $(this).data();
                xml += '<Bloco><IdLote>' + l.IDLOTE + '</IdLote><IdMov>' + l.IDMOV + '</IdMov><NSeq>' + l.NSEQITMMOV + '</NSeq></Bloco>';
            });
            xml += '</NewDataSet>';
            if (xml == '<NewDataSet></NewDataSet>') { toastr.warning('Selecione os lotes da carga !'); return; }
            ws('postcargas', {
                idcarga: $('#idcarga').val(), idveiculo: $('#idveiculo').val(), idmotorista: $('#idmotorista').val(), user: geraluser, codcfo: $('#codcfo').val(),
                codcoligada: coligada, xmldata: xml, novo: $('#idcarga').val() == '', placa1: $('#placa1').val(), placa2: $('#placa2').val(), codtra: $('#codtra').val()
            }, function (r) {
                if (r.split(';')[0] != 'true') { toastr.warning(r); return; }
                toastr.success('Carga ' + r.split(';')[1] + ' gravada !');
                $('#idcarga').val(r.split(';')[1]); $('#numcarga').text(r.split(';')[1]);
                lotes(); cargas();
            });
        }
        function excluir(idcarga) {
            if (!confirm('Confirma excluir a carga ' + idcarga + ' ?')) return;
            ws('DeleteCarga', { user: geraluser, codcoligada: coligada, idcarga: idcarga }, function (r) {
                if (r != 'true') { toastr.warning(r); return; }
                toastr.success('Carga ' + idcarga + ' excluída !');
                abrir(''); cargas();
            });
        }
        function email(idcarga) {
            ws('SendMail', { texto: '', assunto: '', destinatarios: $('#destinatarios').val(), codcoligada: coligada, idcarga: idcarga }, function (r) {
                if (r != 'true') toastr.warning(r); else toastr.success('E-mail da carga ' + idcarga + ' enviado !');
            });
        }
        function faturar(idcarga) {
            sql('movimentoscarga', { idcarga: parseInt(idcarga) }, function (r) {
                var ids = $.map(r, function (m) { return m.IDMOV; }), xml = '<MovFaturamentoProcParams><CodColigada>@CODCOLIGADA</CodColigada><CodFilial>@CODFILIAL</CodFilial>' +
                    '<CodTmvOrigem>@codtmvorigem</CodTmvOrigem><CodTmvDestino>@codtmvdestino</CodTmvDestino><DataEmissao>@database</DataEmissao>';
                $.each(ids, function (i, id) { xml += '<IdMov>' + id + '</IdMov>'; });
                xml += '</MovFaturamentoProcParams>';
                ws('FaturaMov2', { user: geraluser, codcoligada: coligada, xml: xml, idmovlist: ids.join(';'), idcarga: idcarga }, function (x) {
                    if (x != '1') toastr.warning(x); else { toastr.success('Carga ' + idcarga + ' faturada !'); lotes(); }
                });
            });
        }
        $(function () {
            sql('clientesemail', {}, function (r) {
                $.each(r, function (i, c) { $('#codcfo').append($('<option>').val(c.CODCFO).text(c.NOMEFANTASIA).data('email', c.EMAIL)); });
            });
            sql('veiculos', {}, function (r) {
                $.each(r, function (i, v) { $('#idveiculo').append($('<option>').val(v.IDVEICULO).text(v.DESCRICAO + ' - ' + v.PLACA)); });
            });
            $('#codcfo').change(function () { $('#destinatarios').val($('#codcfo option:selected').data('email') || ''); abrir(''); cargas(); });
        });
    </script>
</asp:Content>

<%@ Page Title="Pedido mercado interno" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ordermiedit.aspx.cs" Inherits="Zaltator.ordermiedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <h3>Pedido <span id="numeromov">novo</span> <small id="situacao"></small></h3>
        <p>Cliente: <select id="codcfo"><option value="">Selecione</option></select>
            Emissão: <input type="date" id="dataemissao" />
            Local: <select id="codloc"></select>
            <input type="button" id="btnsalvar" value="Gravar pedido" onclick="gravar();" />
            <input type="button" value="Voltar" onclick="location.href='ordermi.aspx';" /></p>
        <h4>Itens</h4>
        <table class="table" id="itens">
            <thead><tr><th>Lote</th><th>Material</th><th>Quantidade</th><th>Preço</th><th>Total</th><th></th></tr></thead>
            <tbody></tbody>
        </table>
        <h4>Lotes em estoque</h4>
        <p>Lote ou material: <input id="filtro" /> <input type="button" value="Buscar" onclick="estoque();" /></p>
        <table class="table" id="estoque">
            <thead><tr><th>Lote</th><th>Material</th><th>Quantidade</th><th>Preço</th><th></th></tr></thead>
            <tbody></tbody>
        </table>
    </form>
    <script>
        var idmov = new URLSearchParams(location.search).get('idmov') || '-1', codtmv = '<%= System.Configuration.ConfigurationManager.AppSettings["carregamentomi"] %>', numero = '';
        function sql(s, p, f) { $.getJSON('singledit.aspx', $.extend({ get: 'getquerysql', sql: s }, p), f); }
        function dia(v) { if (!v) return ''; var d = new Date(parseInt(v.substr(6))); return d.getFullYear() + '-' + ('0' + (d.getMonth() + 1)).slice(-2) + '-' + ('0' + d.getDate()).slice(-2); }
        function item(l) {
            var total = function () { return (parseFloat(l.QUANTIDADE) * parseFloat($(tr).find('.preco').val() || 0)).toFixed(2); };
            var tr = $('<tr class="item">').data(l).append($('<td>').text(l.RGLOTE), $('<td>').text(l.DESCRICAOLOTE), $('<td>').text(l.QUANTIDADE),
                $('<td>').append($('<input class="preco" size="8">').val(l.PRECOUNITARIO || '').change(function () { $(tr).find('.total').text(total()); })),
                $('<td class="total">'), $('<td>').append($('<input type="button" value="Remover">').click(function () { $(tr).remove(); estoque(); })))[0];
            $(tr).find('.total').text(total());
            $('#itens tbody').append(tr);
        }
        function estoque() {
            $('#estoque tbody').empty();
            var no = $('.item').map(function () { return $(this).data('IDLOTE'); }).get().concat([0]).join(','), f = $('#filtro').val();
            sql('estoquemi', { no: no, codtmv: codtmv, idmov: parseInt(idmov), filtro: f || '' }, function (r) {
                $.each(r, function (i, l) {
                    var preco = $('<input size="8">');
                    $('#estoque tbody').append($('<tr>').append($('<td>').text(l.RGLOTE), $('<td>').text(l.DESCRICAOLOTE), $('<td>').text(l.QUANTIDADE), $('<td>').append(preco),
                        $('<td>').append($('<input type="button" value="Adicionar">').click(function () { l.PRECOUNITARIO = preco.val(); item(l); estoque(); }))));
                });
            });
        }
        function gravar() {
            var itens = $('.item'), x, valor = 0;
            if (!$('#codcfo').val()) { toastr.warning('Informe o cliente !'); return; }
            if (!itens.length) { toastr.warning('Adicione os lotes do pedido !'); return; }
            x = '';
            itens.each(function (i) {
                var l = $(this).data(), preco = parseFloat($(this).find('.preco').val() || 0), total = parseFloat(l.QUANTIDADE) * preco;
                valor += total;
                x += '<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>' + idmov + '</IDMOV><NSEQITMMOV>' + (i + 1) + '</NSEQITMMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>' + $('#codloc').val() + '</CODLOC>' +
                    '<NUMEROSEQUENCIAL>' + (i + 1) + '</NUMEROSEQUENCIAL><IDPRD>' + l.IDPRD + '</IDPRD><QUANTIDADE>' + l.QUANTIDADE + '</QUANTIDADE><QUANTIDADEARECEBER>' + l.QUANTIDADE + '</QUANTIDADEARECEBER>' +
                    '<PRECOUNITARIO>' + preco + '</PRECOUNITARIO><VALORTOTALITEM>' + total.toFixed(2) + '</VALORTOTALITEM></TITMMOV>' +
                    '<TITMLOTEPRD><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>' + idmov + '</IDMOV><NSEQITMMOV>' + (i + 1) + '</NSEQITMMOV><IDLOTE>' + l.IDLOTE + '</IDLOTE><QUANTIDADE2>' + l.QUANTIDADE + '</QUANTIDADE2></TITMLOTEPRD>';
            });
            x = '<MovMovimento><TMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>' + idmov + '</IDMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>' + $('#codloc').val() + '</CODLOC><CODTMV>' + codtmv + '</CODTMV>' +
                '<TIPO>P</TIPO><STATUS>A</STATUS><NUMEROMOV>' + numero + '</NUMEROMOV><DATAEMISSAO>' + $('#dataemissao').val() + '</DATAEMISSAO><CODCFO>' + $('#codcfo').val() + '</CODCFO><CODCOLCFO>@CODCOLIGADA</CODCOLCFO>' +
                '<VALORBRUTO>' + valor.toFixed(2) + '</VALORBRUTO><VALORLIQUIDO>' + valor.toFixed(2) + '</VALORLIQUIDO></TMOV>' + x + '</MovMovimento>';
            $.post('webservices.asmx/PostMovto', { user: geraluser, xml: x, codcoligada: '<%= Session["codcoligada"] %>', idmov: idmov, filial: '<%= Session["codfilial"] %>' }, function (r) {
                r = $(r).find('string').text();
                if (!/^\d+$/.test(r)) { toastr.warning(r); return; }
                toastr.success('Pedido gravado !');
                location.href = 'ordermiedit.aspx?idmov=' + r;
            });
        }
        $(function () {
            $('#dataemissao').val(new Date().toISOString().substr(0, 10));
            sql('clientes', {}, function (r) {
                $.each(r, function (i, c) { $('#codcfo').append($('<option>').val(c.CODCFO).text(c.NOMEFANTASIA)); });
                sql('locais', {}, function (r) {
                    $.each(r, function (i, c) { $('#codloc').append($('<option>').val(c.CODLOC).text(c.CODLOC + ' - ' + c.NOME)); });
                    if (idmov == '-1') { estoque(); return; }
                    sql('pedido', { idmov: parseInt(idmov) }, function (r) {
                        if (!r.length) return;
                        numero = r[0].NUMEROMOV; $('#numeromov').text(numero); $('#situacao').text(r[0].STATUS == 'A' ? 'Em aberto' : 'Concluído');
                        $('#codcfo').val(r[0].CODCFO); $('#dataemissao').val(dia(r[0].DATAEMISSAO)); $('#codloc').val(r[0].CODLOC);
                        sql('itenspedido', { idmov: parseInt(idmov) }, function (r) {
                            $.each(r, function (i, l) { item(l); });
                            estoque();
                        });
                    });
                });
            });
        });
    </script>
</asp:Content>

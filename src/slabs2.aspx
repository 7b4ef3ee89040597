<%@ Page Title="Chapas da OP" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="slabs2.aspx.cs" Inherits="Zaltator.slabs2" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Chapas da ordem de produção</h3>
        <p>OP: <input id="ordem" /> Lote (fio): <input id="fio" /> <input type="button" value="Buscar" onclick="busca();" /></p>
        <table class="table" id="chapas">
            <thead><tr><th>Chapa</th><th>Produto</th><th>Seq.</th><th>Comp. bruto</th><th>Alt. bruta</th><th>Comp. líquido</th><th>Alt. líquida</th><th>M2 líquido</th><th></th></tr></thead>
            <tbody></tbody>
        </table>
    </form>
    <script>
        var qs = new URLSearchParams(location.search);
        function n(tr, c) { return parseFloat($(tr).find('.' + c).val().replace(',', '.')) || 0; }
        function campo(c, v) { return '<td><input class="' + c + '" size="6" value="' + (v == null ? '' : v) + '" /></td>'; }
        function busca() {
            var key = $.extend({ CODORDEM: $('#ordem').val(), CODCOLIGADA: '@CODCOLIGADA' }, $('#fio').val() ? { NUMBLORIGEM: $('#fio').val() } : {});
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZLOTEPRDCOMPL', campos: 'IDLOTE, RGLOTE, DESCRICAOLOTE, SEQUENCIALCHAPA, COMPRIMENTOBRUTO, ALTURABRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, QUANTIDADELIQUIDA', key: JSON.stringify(key), ordem: 'RGLOTE' }, function (r) {
                $('#chapas tbody').empty();
                $.each(r, function (i, c) {
                    $('#chapas tbody').append('<tr data-idlote="' + c.IDLOTE + '"><td class="rg">' + $('<i>').text(c.RGLOTE).html() + '</td><td>' + $('<i>').text(c.DESCRICAOLOTE).html() + '</td>' + campo('seq', c.SEQUENCIALCHAPA) +
                        campo('compb', c.COMPRIMENTOBRUTO) + campo('altb', c.ALTURABRUTA) + campo('compl', c.COMPRIMENTOLIQUIDO) + campo('altl', c.ALTURALIQUIDA) +
                        '<td class="m2">' + c.QUANTIDADELIQUIDA + '</td><td><input type="button" value="Gravar" onclick="grava($(this).closest(\'tr\'));" /></td></tr>');
                });
            });
        }
        function grava(tr) {
            $.post('webservices.asmx/updatecb', {
                idlote: $(tr).data('idlote'), rglote: $(tr).find('.rg').text(), sequencial: $(tr).find('.seq').val(),
                compb: n(tr, 'compb'), altb: n(tr, 'altb'), m2b: (n(tr, 'compb') * n(tr, 'altb')).toFixed(3),
                compl: n(tr, 'compl'), altl: n(tr, 'altl'), m2l: (n(tr, 'compl') * n(tr, 'altl')).toFixed(3)
            }, function (x) {
                var r = $(x).find('string').text();
                if (r == 'true') { toastr.success('Chapa gravada !'); busca(); } else toastr.warning(r);
            });
        }
        $(function () { $('#ordem').val(qs.get('order') || ''); $('#fio').val(qs.get('fio') || ''); if ($('#ordem').val()) busca(); });
    </script>
</asp:Content>

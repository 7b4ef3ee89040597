// Cadastros: o formulário #editform lê o registro ?id= por singledit getedit e o grava por webservices postform
// (insert, update ou delete na tabela data-tabela, pela chave data-chave; id -1 é um registro novo); campos e chave vão
// como pares coluna/valor (JSON). A tabela #lista é preenchida por singledit getquerysql (data-sql é o nome da consulta,
// que dá CODIGO e DESCRICAO), com link para data-edit.
var ef = $('#editform'), idreg = new URLSearchParams(location.search).get('id') || '-1';
function sqlv(v) { return v == null || v === '' ? null : String(v); }
function chave(v) { var k = {}; k[ef.data('chave')] = sqlv(v); return k; }
function campos() { return ef.find('.campo').map(function () { return this.id; }).get(); }
function postform(type, fields, values, key, ok) {
    $.post('webservices.asmx/postform', { fields: fields, values: values, key: key, table: ef.data('tabela'), type: type, codcoligada: '' }, function (x) {
        var r = $(x).find('string').text();
        if (r == 'true') ok(); else toastr.warning(r);
    }).fail(function () { toastr.warning('Erro ao gravar o registro !'); });
}
function gravar() {
    var novo = idreg == '-1', fields = {};
    $.each(campos(), function (i, c) {
        if (novo || c != ef.data('chave')) fields[c] = sqlv($('#' + c).val());
    });
    var cod = novo ? $('#' + ef.data('chave')).val() : idreg;
    postform(novo ? 'insert' : 'update', JSON.stringify(fields), '', JSON.stringify(chave(cod)), function () {
        toastr.success('Registro gravado !');
        if (novo) location.href = cod ? location.pathname + '?id=' + encodeURIComponent(cod) : ef.data('lista');
    });
}
function excluir() {
    if (confirm('Excluir o registro ?')) postform('delete', '', '', JSON.stringify(chave(idreg)), function () { location.href = ef.data('lista'); });
}
$(function () {
    if (ef.length && idreg != '-1') {
        $('#' + ef.data('chave')).prop('readonly', true);
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: ef.data('tabela'), campos: campos().join(', '),
            key: JSON.stringify($.extend(chave(idreg), ef.data('coligada') ? { CODCOLIGADA: '@CODCOLIGADA' } : {})) }, function (r) {
            if (r.length) $.each(campos(), function (i, c) { $('#' + c).val(r[0][c]); });
        });
    }
    $('#lista').each(function () {
        var t = $(this);
        $.getJSON('singledit.aspx', { get: 'getquerysql', sql: t.data('sql') }, function (r) {
            $.each(r, function (i, l) {
                t.find('tbody').append($('<tr>').append($('<td>').append($('<a>').attr('href', t.data('edit') + '?id=' + encodeURIComponent(l.CODIGO)).text(l.CODIGO)), $('<td>').text(l.DESCRICAO)));
            });
            t.DataTable({ fixedHeader: true, paginate: false });
        });
    });
});

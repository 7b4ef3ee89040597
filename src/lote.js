// Edição de lotes (loteedit.aspx, loteeditbloco.aspx) e alteração de vários blocos (invblock.aspx): cada campo é um
// input cujo id é o nome da coluna em minúsculas, com a classe da tabela: z ZLOTEPRDCOMPL, c TLOTEPRDCOMPL, t TLOTEPRD;
// a classe num marca os números. As listas (listaloc.aspx, ...) escrevem o código escolhido no campo de mesmo id.
// Os campos vão aos serviços como pares coluna/valor (JSON); '' quando não há nenhum.
function lista(pagina) { window.open(pagina, 'lista', 'width=700,height=500'); }
function campos(tabela, ignoravazios) {
    var r = {};
    $('.' + tabela).each(function () {
        var v = $.trim($(this).val());
        if (v == '' && ignoravazios) return;
        r[this.id.toUpperCase()] = v == '' ? null : $(this).hasClass('num') ? v.replace(',', '.') : v;
    });
    return $.isEmptyObject(r) ? '' : JSON.stringify(r);
}
function carregalote() {
    var key = JSON.stringify({ IDLOTE: chave, CODCOLIGADA: codcoligada });
    $.each({ ZLOTEPRDCOMPL: '.z, .v', TLOTEPRDCOMPL: '.c', TLOTEPRD: '.t' }, function (tabela, sel) {
        var cols = $(sel).map(function () { return this.id.toUpperCase(); }).get();
        if (cols.length) $.getJSON('singledit.aspx', { get: 'getedit', tabela: tabela, campos: cols.join(', '), key: key }, function (r) {
            if (!r.length) { if (tabela == 'ZLOTEPRDCOMPL') toastr.warning('Lote não encontrado !'); return; }
            $.each(r[0], function (c, v) { $('#' + c.toLowerCase()).val(v).text(v == null ? '' : v); });
        });
    });
}
function gravalote() {
    $.post('webservices.asmx/postlote', { campos: campos('z'), camposcompl: campos('c'),
        idlote: chave, codcoligada: codcoligada, user: geraluser }, function (x) {
        var r = $(x).find('string').text();
        if (r != 'true') { toastr.warning(r); return; }
        $.getJSON('singledit.aspx', { get: 'postlote', tabela: 'TLOTEPRD', campos: campos('t'), key: JSON.stringify({ IDLOTE: chave, CODCOLIGADA: codcoligada }) }, function () {
            location.reload();
        }).fail(function (e) { toastr.warning(e.responseText); });
    });
}

// Edição de lotes (loteedit.aspx, loteeditbloco.aspx) e alteração de vários blocos (invblock.aspx): cada campo é um
// input cujo id é o nome da coluna em minúsculas, com a classe da tabela: z ZLOTEPRDCOMPL, c TLOTEPRDCOMPL, t TLOTEPRD;
// a classe num marca os números. As listas (listaloc.aspx, ...) escrevem o código escolhido no campo de mesmo id.
function lista(pagina) { window.open(pagina, 'lista', 'width=700,height=500'); }
function campos(tabela, ignoravazios) {
    return $('.' + tabela).map(function () {
        var v = $.trim($(this).val());
        if (v == '' && ignoravazios) return null;
        return this.id.toUpperCase() + '=' + (v == '' ? 'NULL' : $(this).hasClass('num') ? v.replace(',', '.') : "'" + v.replace(/'/g, "''") + "'");
    }).get();
}
function carregalote() {
    var sub = function (t, c) { return '(SELECT ' + c + ' FROM ' + t + '(NOLOCK) WHERE IDLOTE=ZLOTEPRDCOMPL.IDLOTE AND CODCOLIGADA=ZLOTEPRDCOMPL.CODCOLIGADA) ' + c; };
    var cols = $('.z, .v').map(function () { return this.id.toUpperCase(); }).get().concat(
        $('.c').map(function () { return sub('TLOTEPRDCOMPL', this.id.toUpperCase()); }).get(),
        $('.t').map(function () { return sub('TLOTEPRD', this.id.toUpperCase()); }).get());
    $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZLOTEPRDCOMPL', campos: cols.join(', '), key: 'IDLOTE=' + chave + ' AND CODCOLIGADA=' + codcoligada }, function (r) {
        if (!r.length) { toastr.warning('Lote não encontrado !'); return; }
        $.each(r[0], function (c, v) { $('#' + c.toLowerCase()).val(v).text(v == null ? '' : v); });
    });
}
function gravalote() {
    var z = campos('z'), c = campos('c');
    $.post('webservices.asmx/postlote', { campos: z.length ? ', ' + z.join(', ') : '', camposcompl: c.length ? ', ' + c.join(', ') : '',
        idlote: chave, codcoligada: codcoligada, user: geraluser }, function (x) {
        var r = $(x).find('string').text();
        if (r != 'true') { toastr.warning(r); return; }
        $.getJSON('singledit.aspx', { get: 'postlote', tabela: 'TLOTEPRD', campos: campos('t').join(', '), key: 'IDLOTE=' + chave + ' AND CODCOLIGADA=' + codcoligada }, function () {
            location.reload();
        }).fail(function (e) { toastr.warning(e.responseText); });
    });
}

// Perfis de segurança (perfseg.aspx e perfsegcli.aspx): permissões do usuário gravadas por webservices postpermis
// páginas do menu, páginas de detalhe e recursos que o código verifica
var recursos = $('#navbarmain a[href*=".aspx"]').map(function () { return $(this).attr('href').split('?')[0]; }).get()
    .filter(function (p) { return p != 'Default.aspx' && p != 'login.aspx'; })
    .concat(['invblockdet.aspx', 'bundledet.aspx', 'detmovprd.aspx', 'cargamedet.aspx', 'orderblockdet.aspx',
        'bundlecreate.aspx', 'cntedit.aspx', 'cvtredit.aspx', 'fichaedit.aspx', 'indtilesedit.aspx', 'loteedit.aspx',
        'loteeditbloco.aspx', 'pranchaedit.aspx', 'quadedit.aspx', 'bundleprod.aspx', 'cargarom.aspx', 'costap3.aspx',
        'baixachapas', 'multiblocos', 'multichapas', 'delfotocarga', 'delfotobloco', 'delprancha']);
$.each(recursos, function (i, r) {
    $('#recursos').append('<label style="display:inline-block;width:260px"><input type="checkbox" class="recurso" value="' + r + '" /> ' + r + '</label>');
});
$.getJSON('singledit.aspx?get=UserDataServer', function (usuarios) {
    $.each(usuarios, function (i, u) { $('#usuario').append($('<option>').val(u.CODUSUARIO).text(u.CODUSUARIO + ' - ' + u.NOME)); });
});
$('#usuario').change(function () {
    $('.recurso').prop('checked', false);
    $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZZALTATORPERMIS', campos: 'RECURSO', key: JSON.stringify({ CODUSUARIO: $(this).val() }) }, function (permis) {
        $.each(permis, function (i, p) { $('.recurso[value="' + p.RECURSO + '"]').prop('checked', true); });
    });
});
function salvarpermis() {
    if ($('#usuario').val() == '') { toastr.warning('Selecione o usuário !'); return; }
    var marcados = $('.recurso:checked').map(function () { return this.value; }).get().join(';');
    $.post('webservices.asmx/postpermis', { usuario: $('#usuario').val(), recursos: marcados, context: $('#recursos').data('context') }, function (r) {
        if ($(r).text() == 'true') toastr.success('Permissões gravadas.'); else toastr.warning($(r).text());
    });
}

// Chapas de um cavalete (bundlecreate e bundleprod), gravadas pelo SaveRecord "BundleDataServer" de webservices
var chapas = [];
function esc(v) { return $('<i>').text(v == null ? '' : v).html(); }
function num(id) { return ($(id).val() || '0').replace(',', '.'); }
function mostra() {
    var m2 = 0;
    $('#chapas tbody').empty();
    $.each(chapas, function (i, c) {
        m2 += parseFloat(c.QUANTIDADELIQUIDA) || 0;
        $('#chapas tbody').append($('<tr>').append($('<td>').text(c.RGLOTE), $('<td>').text(c.DESCRICAOLOTE), $('<td>').text(c.QUANTIDADELIQUIDA), $('<td>').text(c.CODCAVALETE || ''),
            $('<td>').append($('<a href="#">Tirar</a>').click(function () { chapas.splice(i, 1); mostra(); return false; }))));
    });
    $('#totais').text(chapas.length + ' chapas, ' + m2.toFixed(3) + ' m2');
}
// chamada pela lista de chapas livres (listslabs) e pela busca de uma chapa pelo número
function adicionachapas(novas) {
    $.each(novas, function (i, c) { if (!chapas.some(function (x) { return x.IDLOTE == c.IDLOTE; })) chapas.push(c); });
    mostra();
}
function buscachapa() {
    $.getJSON('singledit.aspx', { get: 'getquerysql', sql: 'chapalivre', rglote: $('#rgchapa').val() }, function (r) {
        if (r.length) adicionachapas(r); else toastr.warning('Chapa não encontrada !');
    });
}
function grava(nova) {
    var cav = $('#codcavalete').val();
    var x = '<NewDataSet><ZCAVALETE><CODCAVALETE>' + esc(cav) + '</CODCAVALETE><PESOBRUTO>' + num('#pesobruto') + '</PESOBRUTO><PESOLIQUIDO>' + num('#pesoliquido')
        + '</PESOLIQUIDO><OBSERVACAO>' + esc($('#observacao').val()) + '</OBSERVACAO><CODCLASSIFICACAO>' + esc($('#codclassificacao2').val())
        + '</CODCLASSIFICACAO><CODLOCCAVALETE>' + esc($('#codloccavalete').val()) + '</CODLOCCAVALETE></ZCAVALETE>';
    x += chapas.length ? $.map(chapas, function (c) { return '<ZLOTEPRDCOMPL><IDLOTE>' + c.IDLOTE + '</IDLOTE></ZLOTEPRDCOMPL>'; }).join('') : '<ZLOTEPRDCOMPL><IDLOTE></IDLOTE></ZLOTEPRDCOMPL>';
    $.post('webservices.asmx/SaveRecord', { dataserver: 'BundleDataServer', xmldata: x + '</NewDataSet>', context: geraluser + ';NEW=' + nova }, function (r) {
        var t = $(r).find('string').text();
        if (t == 'true') location.href = 'bundledet.aspx?bundle=' + encodeURIComponent(cav);
        else toastr.warning(t == 'false' ? 'Informe o código do cavalete !' : t);
    });
}

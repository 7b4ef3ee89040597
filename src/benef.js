// Beneficiamento e repasse das chapas marcadas no GridView1 (benef, benerep e repasseedit)
function n(tr, c) { return parseFloat(($(tr).find('.' + c).val() || '').replace(',', '.')) || 0; }
function marcadas() { return $('#GridView1 tbody tr').filter(function () { return $(this).find('.sel').is(':checked'); }); }
function lotes() { return marcadas().map(function () { return $(this).find('.idlote').val(); }).get(); }
function aplica() {
    if ($('#compmulti').val()) $('.compb, .compl').val($('#compmulti').val());
    if ($('#altmulti').val()) $('.altb, .altl').val($('#altmulti').val());
}
function resposta(x, ok) {
    var r = $(x).find('string').text();
    if (r == 'true') toastr.success(ok); else toastr.warning(r);
}
// saída das chapas de origem e entrada dos novos lotes no estágio de destino (webservices geramovporlote)
function gera(estagio, politriz, local) {
    var itens = '', medidas = '<NewDataSet>', seq = 1;
    marcadas().each(function () {
        var id = $(this).find('.idlote').val(), m2 = $(this).find('.m2').val().replace(',', '.');
        itens += '<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><CODFILIAL>@CODFILIAL</CODFILIAL><IDMOV>-1</IDMOV><NSEQITMMOV>' + seq + '</NSEQITMMOV><NUMEROSEQUENCIAL>' + seq
            + '</NUMEROSEQUENCIAL><IDPRD>' + $(this).find('.idprd').val() + '</IDPRD><QUANTIDADE>' + m2 + '</QUANTIDADE></TITMMOV><TITMLOTEPRD><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>'
            + seq + '</NSEQITMMOV><IDLOTE>' + id + '</IDLOTE><QUANTIDADE2>' + m2 + '</QUANTIDADE2></TITMLOTEPRD>';
        medidas += '<Table><idloteantigo>' + id + '</idloteantigo><compb>' + n(this, 'compb') + '</compb><altb>' + n(this, 'altb') + '</altb><m2b>' + (n(this, 'compb') * n(this, 'altb')).toFixed(3)
            + '</m2b><compl>' + n(this, 'compl') + '</compl><altl>' + n(this, 'altl') + '</altl><m2l>' + (n(this, 'compl') * n(this, 'altl')).toFixed(3) + '</m2l></Table>';
        seq++;
    });
    if (seq == 1) { toastr.warning('Selecione as chapas !'); return; }
    if (!$('#datamov').val()) { toastr.warning('Informe a data do movimento !'); return; }
    $.post('webservices.asmx/geramovporlote', {
        bloco: $('#tbBloco').val(), datamov: $('#datamov').val(), estagio: estagio, politriz: politriz, local: local, itens: itens, lotes: lotes().join(','),
        medidas: medidas + '</NewDataSet>', insumos: '', usuario: '', horaini: '', horafim: ''
    }, function (x) { resposta(x, 'Chapas beneficiadas !'); });
}
// registra o repasse das chapas (webservices RepasseChapa)
function repasse(motivo, observacao, data) {
    if (!lotes().length) { toastr.warning('Selecione as chapas !'); return; }
    $.post('webservices.asmx/RepasseChapa', {
        codcoligada: codcoligada, lotes: lotes().join(',') + ',0', observacao: observacao, motivo: motivo, codusuario: '', datarepasse: data, bloco: $('#tbBloco').val()
    }, function (x) { resposta(x, 'Repasse registrado !'); });
}

<%@ Page Title="Classificação" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="classedit.aspx.cs" Inherits="Zaltator.classedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Classificação <a href="classifica.aspx">Classificações</a></h3>
        <p>Código: <input id="codigo" maxlength="10" /> Descrição: <input id="descricao" maxlength="60" size="40" />
            <input type="button" value="Gravar" onclick="grava();" /></p>
    </form>
    <script>
        var id = new URLSearchParams(location.search).get('id');
        if (id) {
            $('#codigo').val(id).prop('disabled', true);
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZCLASSIFICACAO', campos: 'DESCRICAO', key: JSON.stringify({ CODCLASSIFICACAO: id }) }, function (r) {
                if (r.length) $('#descricao').val(r[0].DESCRICAO);
            });
        }
        // grava pelo formulário genérico (webservices postform)
        function grava() {
            if (!$('#codigo').val() || !$('#descricao').val()) { toastr.warning('Informe o código e a descrição !'); return; }
            var key = JSON.stringify({ CODCLASSIFICACAO: $('#codigo').val() });
            $.post('webservices.asmx/postform', id
                ? { fields: JSON.stringify({ DESCRICAO: $('#descricao').val() }), values: '', key: key, table: 'ZCLASSIFICACAO', type: 'update', codcoligada: '' }
                : { fields: JSON.stringify({ CODCLASSIFICACAO: $('#codigo').val(), DESCRICAO: $('#descricao').val() }), values: '', key: key, table: 'ZCLASSIFICACAO', type: 'insert', codcoligada: '' },
                function (r) {
                    if ($(r).text() != 'true') { toastr.warning($(r).text()); return; }
                    if (!id) location.href = 'classedit.aspx?id=' + encodeURIComponent($('#codigo').val()); else toastr.success('Classificação gravada !');
                });
        }
    </script>
</asp:Content>

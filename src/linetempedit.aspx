<%@ Page Title="Medidas do material" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="linetempedit.aspx.cs" Inherits="Zaltator.linetempedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="frmEdit" runat="server">
        <h3 id="produto"></h3>
        <p>Comprimento (m): <input id="COMPRIMENTO" size="8" /> Largura (m): <input id="LARGURA" size="8" /> Espessura (m): <input id="ESPESSURA" size="8" />
            <input type="button" value="Salvar" onclick="salvar();" /> <input type="button" value="Voltar" onclick="history.back();" /></p>
    </form>
    <script>
        var id = parseInt(new URLSearchParams(location.search).get('id')) || 0, campos = ['COMPRIMENTO', 'LARGURA', 'ESPESSURA'];
        function salvar() {
            var f = {};
            $.each(campos, function (i, c) { var v = parseFloat($('#' + c).val().replace(',', '.')); f[c] = isNaN(v) ? null : v; });
            $.post('webservices.asmx/postform', { fields: JSON.stringify(f), values: '', key: JSON.stringify({ IDPRD: id }), table: 'TPRD', type: 'update', codcoligada: '' }, function (x) {
                var r = $(x).find('string').text();
                if (r == 'true') toastr.success('Medidas gravadas !'); else toastr.warning(r);
            });
        }
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'TPRD', campos: 'CODIGOPRD, NOMEFANTASIA, ' + campos.join(', '), key: JSON.stringify({ IDPRD: id, CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
            if (!r.length) return;
            $('#produto').text(r[0].CODIGOPRD + ' - ' + r[0].NOMEFANTASIA);
            $.each(campos, function (i, c) { $('#' + c).val(r[0][c]); });
        });
    </script>
</asp:Content>

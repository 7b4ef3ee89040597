<%@ Page Title="Localização" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="localizaedit.aspx.cs" Inherits="Zaltator.localizaedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Localização</h3>
        <p>Código: <input id="codlocalizacao" maxlength="20" /> Descrição: <input id="descricao" maxlength="60" style="width:300px" /></p>
        <p><input type="button" value="Gravar" onclick="grava(codigo ? 'update' : 'insert');" />
            <input type="button" id="btnexcluir" value="Excluir" onclick="grava('delete');" />
            <input type="button" value="Voltar" onclick="location.href='localiza.aspx';" /></p>
    </form>
    <script>
        var codigo = new URLSearchParams(location.search).get('codigo');
        function grava(tipo) {
            var cod = $.trim($('#codlocalizacao').val());
            if (cod == '') { toastr.warning('Informe o código !'); return; }
            $.post('webservices.asmx/postform', { fields: JSON.stringify(tipo == 'insert' ? { CODLOCALIZACAO: cod, DESCRICAO: $('#descricao').val() } : { DESCRICAO: $('#descricao').val() }),
                values: '', key: JSON.stringify({ CODLOCALIZACAO: cod }),
                table: 'ZLOCALIZACAO', type: tipo, codcoligada: '' }, function (x) {
                var r = $(x).find('string').text();
                if (r != 'true') toastr.warning(r); else location.href = 'localiza.aspx';
            });
        }
        if (codigo) {
            $('#codlocalizacao').val(codigo).prop('readonly', true);
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZLOCALIZACAO', campos: 'DESCRICAO', key: JSON.stringify({ CODLOCALIZACAO: codigo, CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
                if (r.length) $('#descricao').val(r[0].DESCRICAO);
            });
        } else $('#btnexcluir').hide();
    </script>
</asp:Content>

<%@ Page Title="Entrada de blocos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="inblockapp.aspx.cs" Inherits="Zaltator.inblockapp" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Entrada de blocos no estoque <asp:Label ID="lbl" runat="server" /></h3>
        <p>Tipo de movimento: <select id="codtmv"></select> Local: <select id="codloc"></select>
            Data: <input id="datamov" type="date" /> <input type="button" value="Dar entrada nos marcados" onclick="entrada();" /></p>
        <table class="table" id="blocos"><thead><tr><th></th><th>Bloco</th><th>Material</th><th>M3 líq.</th></tr></thead><tbody></tbody></table>
        <pre id="retorno"></pre>
    </form>
    <script>
        var coligada = '<%= Session["codcoligada"] %>', filial = '<%= Session["codfilial"] %>';
        function opcoes(sel, tabela, campos, key, ordem) {
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: tabela, campos: campos, key: JSON.stringify(key), ordem: ordem }, function (r) {
                $.each(r, function (i, o) { $(sel).append($('<option>').val(o.COD).text(o.COD + ' - ' + o.NOME)); });
            });
        }
        function blocos() {
            $('#blocos tbody').empty();
            // blocos lançados que ainda não estão em nenhum movimento
            $.getJSON('singledit.aspx', { get: 'getquerysql', sql: 'blocossemmov' }, function (r) {
                $.each(r, function (i, b) {
                    $('#blocos tbody').append($('<tr>').append($('<td>').append($('<input type="checkbox" class="sel">').data('bloco', b)),
                        $('<td>').text(b.RGLOTE), $('<td>').text(b.DESCRICAOLOTE), $('<td>').text(b.QUANTIDADELIQUIDA)));
                });
            });
        }
        function entrada() {
            var marcados = $('.sel:checked').map(function () { return $(this).data('bloco'); }).get();
            if (!marcados.length || !$('#datamov').val()) { toastr.warning('Marque os blocos e informe a data !'); return; }
            var data = $('#datamov').val() + 'T00:00:00';
            var xml = '<MovMovimento><TMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>' + $('#codloc').val() +
                '</CODLOC><CODTMV>' + $('#codtmv').val() + '</CODTMV><TIPO>P</TIPO><STATUS>A</STATUS><DATAEMISSAO>' + data + '</DATAEMISSAO><DATAMOVIMENTO>' + data +
                '</DATAMOVIMENTO></TMOV><TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>1</NSEQITMMOV><CODFILIAL>@CODFILIAL</CODFILIAL><CODLOC>' +
                $('#codloc').val() + '</CODLOC><IDPRD>IDPRDITEM</IDPRD><QUANTIDADE>QTDITEM</QUANTIDADE></TITMMOV>' +
                $.map(marcados, function (b) {
                    return '<TITMLOTEPRDZ><IDLOTE>' + b.IDLOTE + '</IDLOTE><QUANTIDADE2>' + b.QUANTIDADELIQUIDA + '</QUANTIDADE2><IDPRD>' + b.IDPRD + '</IDPRD><BLOCO>' + $('<i>').text(b.RGLOTE).html() + '</BLOCO></TITMLOTEPRDZ>';
                }).join('') + '</MovMovimento>';
            $.post('webservices.asmx/PostMovtoBlocoApp', { user: geraluser, xml: xml, codcoligada: coligada, idmov: '-1', filial: filial }, function (x) {
                $('#retorno').text($(x).find('string').text());
                blocos();
            });
        }
        opcoes('#codtmv', 'TTMV', 'CODTMV COD, NOME', { CODCOLIGADA: '@CODCOLIGADA' }, 'CODTMV');
        opcoes('#codloc', 'TLOC', 'CODLOC COD, NOME', { CODCOLIGADA: '@CODCOLIGADA', CODFILIAL: filial }, 'CODLOC');
        blocos();
    </script>
</asp:Content>

<%@ Page Title="Cavaletes" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="bundles.aspx.cs" Inherits="Zaltator.bundles" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Cavaletes" /> <a id="A1" runat="server" href="bundlecreate.aspx">Novo cavalete</a> <a href="upbundles.aspx">Atualizar totais</a></h3>
        <p>Cavalete, bloco ou material: <input id="filtro" /> <input type="button" value="Buscar" onclick="lista();" />
            Novo cavalete vazio: <input id="novo" size="10" /> <asp:Button ID="Button1" runat="server" Text="Adicionar" OnClientClick="adiciona(); return false;" /></p>
        <table id="cavaletes" class="table"><thead><tr><th>Cavalete</th><th>Material</th><th>Esp. (cm)</th><th>Bloco</th><th>Qualidade</th><th>Chapas</th><th>M2</th><th>FT2</th>
            <th>Peso bruto</th><th>Peso líquido</th><th>Local</th><th>Criado em</th></tr></thead><tbody></tbody></table>
    </form>
    <script>
        // cavaletes da coligada (singledit BundleDataServer; o filtro é o texto procurado)
        function lista() {
            var f = $('#filtro').val();
            $.getJSON('singledit.aspx', { get: 'BundleDataServer', ativo: '1', filter: f }, function (r) {
                $('#cavaletes tbody').empty();
                $.each(r, function (i, c) {
                    $('#cavaletes tbody').append($('<tr>').append($('<td>').append($('<a>').attr('href', 'bundledet.aspx?bundle=' + encodeURIComponent(c.CODCAVALETE)).text(c.CODCAVALETE)),
                        $('<td>').text(c.MATERIALCHAPA || ''), $('<td>').text(c.THICK || ''), $('<td>').text(c.BLOCK || ''), $('<td>').text(c.QUALIDADE || ''), $('<td>').text(c.QTDEMAXLOTES),
                        $('<td>').text(c.TOTALM2), $('<td>').text(c.FT2), $('<td>').text(c.PESOBRUTO), $('<td>').text(c.PESOLIQUIDO), $('<td>').text(c.CODLOCCAVALETE || ''), $('<td>').text(c.DATA2)));
                });
            });
        }
        // cavalete vazio, a encher em bundleprod (singledit addbundle)
        function adiciona() {
            if (!$('#novo').val()) { toastr.warning('Informe o código do cavalete !'); return; }
            $.get('singledit.aspx', { get: 'addbundle', bundle: $('#novo').val() }, function () { location.href = 'bundleprod.aspx?bundle=' + encodeURIComponent($('#novo').val()); }, 'text')
                .fail(function () { toastr.warning('Cavalete ' + $('#novo').val() + ' não foi criado.'); });
        }
        lista();
    </script>
</asp:Content>

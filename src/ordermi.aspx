<%@ Page Title="Pedidos mercado interno" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ordermi.aspx.cs" Inherits="Zaltator.ordermi" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><asp:Label ID="Label1" runat="server" Text="Pedidos mercado interno" /></h3>
        <p>Situação: <select id="status"><option value="A">Em aberto</option><option value="F">Concluídos/faturados</option><option value="">Todos</option></select>
            <asp:Button ID="Button1" runat="server" Text="Novo pedido" OnClientClick="location.href='ordermiedit.aspx'; return false;" />
            <asp:UpdatePanel ID="UpdatePanel1" runat="server" RenderMode="Inline">
                <ContentTemplate>
                    <asp:Button ID="Button2" runat="server" Text="Atualizar" OnClick="Button2_Click" OnClientClick="lista();" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <input type="button" value="Concluir" onclick="executa('ConcluirMov', 'concluir');" />
            <input type="button" value="Excluir" onclick="executa('DeletaMov', 'excluir');" /></p>
        <table class="table" id="pedidos">
            <thead><tr><th></th><th>Pedido</th><th>Emissão</th><th>Cliente</th><th>Itens</th><th>Quantidade</th><th>Valor</th><th>Status</th><th></th></tr></thead>
            <tbody></tbody>
        </table>
    </form>
    <script>
        function lista() {
            $('#pedidos tbody').empty();
            var st = $('#status').val();
            $.getJSON('singledit.aspx', { get: 'getquerysql', sql: 'pedidosmi', codtmv: '<%= System.Configuration.ConfigurationManager.AppSettings["carregamentomi"] %>', status: st || '' }, function (r) {
                $.each(r, function (i, m) {
                    $('#pedidos tbody').append($('<tr>').append(
                        $('<td>').append($('<input type="checkbox" class="pedido">').val(m.IDMOV)),
                        $('<td>').append($('<a>').attr('href', 'ordermiedit.aspx?idmov=' + m.IDMOV).text(m.NUMEROMOV)),
                        $('<td>').text(m.DATAEMISSAO ? new Date(parseInt(m.DATAEMISSAO.substr(6))).toLocaleDateString('pt-BR') : ''), $('<td>').text(m.CLIENTE),
                        $('<td>').text(m.ITENS), $('<td>').text(m.QUANTIDADE), $('<td>').text(m.VALOR), $('<td>').text(m.STATUS),
                        $('<td>').append($('<a href="#">').text('Itens').click(function () { window.open('detmovprd.aspx?idmov=' + m.IDMOV, '_blank', 'width=900,height=600'); return false; }))));
                });
            });
        }
        function executa(metodo, acao) {
            var ids = $('.pedido:checked').map(function () { return this.value; }).get();
            if (!ids.length) { toastr.warning('Selecione os pedidos !'); return; }
            if (!confirm('Confirma ' + acao + ' ' + ids.length + ' pedido(s) ?')) return;
            $.post('webservices.asmx/' + metodo, { user: geraluser, codcoligada: '<%= Session["codcoligada"] %>', idmov: ids.join(';') }, function (x) {
                toastr.info($(x).find('string').text().replace(/\n/g, '<br>'));
                lista();
            });
        }
        $(function () { lista(); $('#status').change(lista); });
    </script>
</asp:Content>

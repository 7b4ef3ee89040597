<%@ Page Title="Fila de blocos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="blockqueue.aspx.cs" Inherits="Zaltator.blockqueue" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divview" runat="server">
            <h3 id="titleblock" runat="server">Fila de blocos <asp:Label ID="lbl" runat="server" /></h3>
            <p><asp:Button ID="Button1" runat="server" Text="Nova solicitação" OnClientClick="novo(); return false;" /></p>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                <Columns>
                    <asp:BoundField DataField="ID" HeaderText="Nº" />
                    <asp:BoundField DataField="NOMECLIENTE" HeaderText="Cliente" />
                    <asp:BoundField DataField="MATERIAL" HeaderText="Material" />
                    <asp:BoundField DataField="QUANTIDADE" HeaderText="Blocos" />
                    <asp:BoundField DataField="STATUS" HeaderText="Status" />
                    <asp:BoundField DataField="BLOCOSATEND" HeaderText="Blocos atendidos" />
                    <asp:BoundField DataField="DATAINC" HeaderText="Data" DataFormatString="{0:dd/MM/yyyy}" />
                    <asp:BoundField DataField="USUARIO" HeaderText="Usuário" />
                    <asp:TemplateField><ItemTemplate>
                        <a href="#" onclick="editar(<%# Eval("ID") %>); return false;">Editar</a>
                        <a href="#" onclick="atender(<%# Eval("ID") %>, '<%# Eval("IDMATERIAL") %>'); return false;">Atender</a>
                        <a href="#" onclick="situacao(<%# Eval("ID") %>, 1); return false;">Reabrir</a>
                        <a href="#" onclick="situacao(<%# Eval("ID") %>, 3); return false;">Cancelar</a>
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </div>
        <div id="fila" style="display:none; border:1px solid #999; padding:10px">
            <input type="hidden" name="id" id="id" />
            <p>Cliente: <select id="cliente"><option value=""></option></select>
                Nome: <input name="nomecliente" id="nomecliente" />
                CNPJ: <input name="cnpjcliente" id="cnpjcliente" /></p>
            <p>Material: <select name="idmaterial" id="idmaterial"><option value=""></option></select>
                Blocos: <input name="quantidade" id="quantidade" type="number" />
                Observação: <input name="observacao" id="observacao" /></p>
            <p><a href="#" onclick="gravar(); return false;">Gravar</a> <a href="#" onclick="$('#fila').hide(); return false;">Fechar</a></p>
        </div>
        <div id="atende" style="display:none; border:1px solid #999; padding:10px">
            <p>Blocos disponíveis do material: <span id="disponiveis"></span></p>
            <p><a href="#" onclick="reservar(); return false;">Reservar blocos</a>
                <a href="#" onclick="atendida(); return false;">Atender sem reservar</a>
                <a href="#" onclick="$('#atende').hide(); return false;">Fechar</a></p>
        </div>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT Q.ID, Q.NOMECLIENTE, Q.IDMATERIAL, M.DESCRICAO MATERIAL, Q.QUANTIDADE, CASE Q.IDSTATUS WHEN 1 THEN 'AGUARDANDO' WHEN 2 THEN 'ATENDIDA' WHEN 3 THEN 'CANCELADA' END STATUS, Q.BLOCOSATEND, Q.DATAINC, Q.USUARIO FROM TZALTATOR3214 Q(NOLOCK) LEFT JOIN VWZALTATOR3213A M ON M.ID=Q.IDMATERIAL ORDER BY Q.ID" />
    </form>
    <script>
        var fila;
        function recarrega() { location.href = 'blockqueue.aspx'; }
        function opcoes(get, sel, valor, texto) {
            $.getJSON('singledit.aspx?get=' + get, function (r) {
                $.each(r, function (i, e) { $(sel).append($('<option>').val(e[valor]).text(e[texto])); });
            });
        }
        function novo() { $('#fila :input').val(''); $('#atende').hide(); $('#fila').show(); }
        function editar(id) {
            $.getJSON('singledit.aspx?get=editqueue&idbloco=' + id, function (r) {
                $('#cliente').val('');
                $.each(['id', 'nomecliente', 'cnpjcliente', 'idmaterial', 'quantidade', 'observacao'], function (i, c) { $('#' + c).val(r[0][c.toUpperCase()]); });
                $('#atende').hide(); $('#fila').show();
            });
        }
        // o corpo JSON vai como text/plain: o Mono trata todo POST application/json a uma página como chamada de PageMethod
        function gravar() {
            $.ajax({ url: 'singledit.aspx?get=postfila&idbloco=' + $('#id').val(), type: 'POST', contentType: 'text/plain; charset=utf-8', data: JSON.stringify($('#fila :input').serializeArray()) })
                .done(recarrega).fail(function () { toastr.warning('Não foi possível gravar a solicitação !'); });
        }
        function atender(id, material) {
            fila = id; $('#disponiveis').empty();
            $.getJSON('singledit.aspx', { get: 'blocodisp', idmaterial: material }, function (r) {
                $.each(r, function (i, e) { $('#disponiveis').append($('<label>').text(' ' + e.NUMBLOCO + ' ').prepend($('<input type="checkbox" class="disp">').val(e.NUMBLOCO))); });
                if (!r.length) $('#disponiveis').text('nenhum');
            });
            $('#fila').hide(); $('#atende').show();
        }
        function marcados() { return $('.disp:checked').map(function () { return this.value; }).get().join(','); }
        function reservar() { $.getJSON('singledit.aspx', { get: 'changestatusfila', idbloco: fila, idstatus: 2, blocos: marcados() }, recarrega); }
        function atendida() { $.getJSON('singledit.aspx', { get: 'changestatus', idfila: fila, idbloco: marcados() }, recarrega); }
        function situacao(id, status) { $.getJSON('singledit.aspx', { get: 'changestatusfila', idbloco: id, idstatus: status }, recarrega); }
        $('#cliente').change(function () { $('#nomecliente').val($(this).val() ? $('#cliente option:selected').text() : ''); });
        $('#cnpjcliente').change(function () {
            $.getJSON('singledit.aspx', { get: 'getcustomer', cnpj: $(this).val() }, function (r) {
                if (r.length) { $('#cliente').val(r[0].CODCFO); $('#nomecliente').val(r[0].NOMEFANTASIA); }
            });
        });
        opcoes('materials', '#idmaterial', 'ID', 'DESCRICAO');
        opcoes('listcustom', '#cliente', 'CODCFO', 'NOMEFANTASIA');
    </script>
</asp:Content>

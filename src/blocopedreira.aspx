<%@ Page Title="Blocos da pedreira" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="blocopedreira.aspx.cs" Inherits="Zaltator.blocopedreira" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divview" runat="server">
            <h3 id="titleblock" runat="server">Blocos da pedreira</h3>
            <p><a id="Button2" runat="server" href="#" onclick="novo(); return false;">Novo bloco</a></p>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" EmptyDataText="Nenhum bloco cadastrado.">
                <Columns>
                    <asp:BoundField DataField="NUMBLOCO" HeaderText="Bloco" />
                    <asp:BoundField DataField="MATERIAL" HeaderText="Material" />
                    <asp:BoundField DataField="CLASSIFICACAO" HeaderText="Classificação" />
                    <asp:BoundField DataField="COMPRIMENTO" HeaderText="Comp." />
                    <asp:BoundField DataField="ALTURA" HeaderText="Alt." />
                    <asp:BoundField DataField="LARGURA" HeaderText="Larg." />
                    <asp:BoundField DataField="VOLUME" HeaderText="M3" />
                    <asp:BoundField DataField="STATUS" HeaderText="Status" />
                    <asp:BoundField DataField="CLIENTERESERVA" HeaderText="Reservado para" />
                    <asp:BoundField DataField="DATARESERVA" HeaderText="Data da reserva" DataFormatString="{0:dd/MM/yyyy}" />
                    <asp:TemplateField><ItemTemplate>
                        <a href="#" onclick="editar(<%# Eval("ID") %>); return false;">Editar</a>
                        <a href="#" onclick="reservar(<%# Eval("ID") %>, '<%# Eval("NUMBLOCO") %>'); return false;">Reservar</a>
                        <a href="#" onclick="removereserva(<%# Eval("ID") %>); return false;">Remover reserva</a>
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </div>
        <div id="bloco" style="display:none; border:1px solid #999; padding:10px">
            <input type="hidden" name="id" id="id" />
            <p>Bloco: <input name="numbloco" id="numbloco" />
                Material: <select name="idmaterial" id="idmaterial"><option value=""></option></select>
                Classificação: <select name="codclassificacao" id="codclassificacao"><option value=""></option></select>
                Filial: <select name="codfilial" id="codfilial"><option value=""></option></select></p>
            <p>Comprimento: <input name="comprimento" id="comprimento" type="number" step="0.001" />
                Altura: <input name="altura" id="altura" type="number" step="0.001" />
                Largura: <input name="largura" id="largura" type="number" step="0.001" />
                M3: <input name="volume" id="volume" type="number" step="0.001" /></p>
            <p>Data: <input name="datainc" id="datainc" type="date" />
                Status: <select name="idstatus" id="idstatus"><option value=""></option></select>
                Observação: <input name="observacao" id="observacao" /></p>
            <p><a id="A1" runat="server" href="#" onclick="gravar(); return false;">Gravar</a>
                <a id="Button7" runat="server" href="#" onclick="$('#bloco, #reserva').hide(); return false;">Fechar</a></p>
        </div>
        <div id="reserva" style="display:none; border:1px solid #999; padding:10px">
            <p>Reserva do bloco <b id="blocoreserva"></b></p>
            <p>Cliente: <select id="cliente"><option value=""></option></select>
                CNPJ: <input name="cnpjreserva" id="cnpjreserva" />
                CPF: <input name="cpfreserva" id="cpfreserva" />
                Nome: <input name="clientereserva" id="clientereserva" /></p>
            <p>Contato: <input name="nomecontato" id="nomecontato" />
                Telefone: <input name="telefonecliente" id="telefonecliente" />
                E-mail: <input name="emailcliente" id="emailcliente" /></p>
            <p><a id="A2" runat="server" href="#" onclick="confirmareserva(); return false;">Reservar</a>
                <a href="#" onclick="$('#reserva').hide(); return false;">Fechar</a></p>
        </div>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT B.ID, B.NUMBLOCO, M.DESCRICAO MATERIAL, C.DESCRICAO CLASSIFICACAO, B.COMPRIMENTO, B.ALTURA, B.LARGURA, B.VOLUME, S.DESCRICAO STATUS, B.CLIENTERESERVA, B.DATARESERVA FROM TZALTATOR3213 B(NOLOCK) LEFT JOIN VWZALTATOR3213A M ON M.ID=B.IDMATERIAL LEFT JOIN VWZALTATOR3213B S ON S.ID=B.IDSTATUS LEFT JOIN VWZALTATOR3213C C ON C.ID=B.CODCLASSIFICACAO ORDER BY B.ID DESC" />
        <asp:SqlDataSource ID="dsStatus" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT ID, DESCRICAO FROM VWZALTATOR3213B ORDER BY DESCRICAO" />
    </form>
    <script>
        var campos = ['numbloco', 'idmaterial', 'codclassificacao', 'codfilial', 'comprimento', 'altura', 'largura', 'volume', 'idstatus', 'observacao'];
        var reservado = {};
        function opcoes(get, sel, valor, texto) {
            $.getJSON('singledit.aspx?get=' + get, function (r) {
                $.each(r, function (i, e) { $(sel).append($('<option>').val(e[valor]).text(e[texto])); });
            });
        }
        // o corpo JSON vai como text/plain: o Mono trata todo POST application/json a uma página como chamada de PageMethod
        function envia(url, div) {
            return $.ajax({ url: url, type: 'POST', contentType: 'text/plain; charset=utf-8', data: JSON.stringify($(div + ' :input').serializeArray()) });
        }
        function novo() {
            $('#bloco :input').val('');
            $('#datainc').val(new Date().toISOString().substr(0, 10)); $('#idstatus').val('1');
            $('#reserva').hide(); $('#bloco').show();
        }
        function editar(id) {
            $.getJSON('singledit.aspx?get=editblock&idbloco=' + id, function (r) {
                $('#id').val(r[0].ID);
                $.each(campos, function (i, c) { $('#' + c).val(r[0][c.toUpperCase()]); });
                $('#datainc').val(r[0].DATACONVERT ? r[0].DATACONVERT.split('/').reverse().join('-') : '');
                $('#reserva').hide(); $('#bloco').show();
            });
        }
        function gravar() {
            envia('singledit.aspx?get=postbloco', '#bloco')
                .done(function () { location.href = 'blocopedreira.aspx'; })
                .fail(function () { toastr.warning('Não foi possível gravar o bloco !'); });
        }
        function reservar(id, bloco) {
            reservado = { id: id, bloco: bloco };
            $('#reserva :input').val(''); $('#blocoreserva').text(bloco);
            $('#bloco').hide(); $('#reserva').show();
        }
        function confirmareserva() {
            envia('singledit.aspx?get=reservabloco&idbloco=' + reservado.id, '#reserva')
                .done(function () {
                    $.get('singledit.aspx', { get: 'sendmail', bloco: reservado.bloco })
                        .done(function () { location.href = 'blocopedreira.aspx'; })
                        .fail(function () { toastr.warning('Bloco reservado, mas o aviso por e-mail não foi enviado !'); });
                })
                .fail(function () { toastr.warning('Não foi possível reservar o bloco !'); });
        }
        function removereserva(id) {
            $.getJSON('singledit.aspx?get=removereserva&idbloco=' + id, function () { location.href = 'blocopedreira.aspx'; });
        }
        $('#cliente').change(function () { $('#clientereserva').val($(this).val() ? $('#cliente option:selected').text() : ''); });
        $('#cnpjreserva').change(function () {
            $.getJSON('singledit.aspx', { get: 'getcustomer', cnpj: $(this).val() }, function (r) {
                if (r.length) { $('#cliente').val(r[0].CODCFO); $('#clientereserva').val(r[0].NOMEFANTASIA); }
            });
        });
        opcoes('materials', '#idmaterial', 'ID', 'DESCRICAO');
        opcoes('classificacao', '#codclassificacao', 'ID', 'DESCRICAO');
        opcoes('filial', '#codfilial', 'CODFILIAL', 'NOME');
        opcoes('status', '#idstatus', 'ID', 'DESCRICAO');
        opcoes('listcustom', '#cliente', 'CODCFO', 'NOMEFANTASIA');
    </script>
</asp:Content>

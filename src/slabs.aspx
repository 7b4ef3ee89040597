<%@ Page Title="Chapas em estoque" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="slabs.aspx.cs" Inherits="Zaltator.slabs" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Chapas em estoque <asp:Label ID="Label1" runat="server" /></h3>
        <p>Bloco: <input type="text" name="input_num_bloco" id="input_num_bloco" /> Material: <input type="text" name="input_material" id="input_material" />
            <asp:Button ID="Button2" runat="server" Text="Buscar" OnClick="Button2_Click" /></p>
        <p>Qualidade: <select id="qualidade"></select> <input type="button" value="Alterar chapas marcadas" onclick="altera();" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsSlabsMI" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate><input type="checkbox" class="sel" value='<%# Eval("IDLOTE") %>' /> <%# Eval("RGLOTE") %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                <asp:BoundField DataField="COMPRIMENTOBRUTO" HeaderText="Comp. bruto" />
                <asp:BoundField DataField="ALTURABRUTA" HeaderText="Alt. bruta" />
                <asp:BoundField DataField="espessurabruta" HeaderText="Esp. (cm)" />
                <asp:BoundField DataField="QUANTIDADEBRUTA" HeaderText="M2 bruto" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp. líq." />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt. líq." />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2 líq." />
                <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                <asp:BoundField DataField="STATUSCHAPA" HeaderText="Status" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsSlabsMI" runat="server"
            SelectCommand="SELECT TOP 50 Z.IDLOTE, RGLOTE, DESCRICAOLOTE, NUMBLORIGEM, COMPRIMENTOBRUTO, ALTURABRUTA, ESPESSURABRUTA*100 espessurabruta, QUANTIDADEBRUTA, COMPRIMENTOLIQUIDO, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=Z.CODCLASSIFICACAO) QUALIDADE, ALTURALIQUIDA, QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM TSTATUSLOTEPRD A(NOLOCK) WHERE A.IDSTATUS=B.IDSTATUS) STATUSCHAPA FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRD B(NOLOCK) ON Z.IDLOTE=B.IDLOTE AND B.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODCOLIGADA=@codcoligada AND CODCAVALETE IS NULL AND DESCRICAOLOTE LIKE 'CHAPA%' ORDER BY Z.IDLOTE DESC">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZCLASSIFICACAO', campos: 'CODCLASSIFICACAO, DESCRICAO' }, function (r) {
            $.each(r, function (i, e) { $('#qualidade').append($('<option>').val(e.CODCLASSIFICACAO).text(e.DESCRICAO)); });
        });
        // alteração múltipla das chapas marcadas (singledit multichapas)
        function altera() {
            var lotes = $('.sel:checked').map(function () { return this.value; }).get().join(',');
            if (!lotes) { toastr.warning('Selecione as chapas !'); return; }
            $.get('singledit.aspx', { get: 'multichapas', token: 'YOUR_ACCESS_TOKEN', vidlote: lotes, sql: 'qualidadechapas', codclassificacao: $('#qualidade').val() }, function (r) {
                if (r.indexOf('retorno:ok') < 0) { toastr.warning(r); return; }
                $('.sel:checked').each(function () { $(this).closest('tr').children().eq(10).text($('#qualidade option:selected').text()); });
                toastr.success('Chapas alteradas !');
            }, 'text');
        }
    </script>
</asp:Content>

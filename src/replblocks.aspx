<%@ Page Title="Replicar blocos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="replblocks.aspx.cs" Inherits="Zaltator.replblocks" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Replicar blocos para outra coligada <asp:Label ID="Label1" runat="server" /></h3>
        <p>Coligada de destino: <select id="coligadadestino"></select>
            Data de entrada no estoque: <input id="dataestoque" type="date" />
            <input type="button" value="Replicar marcados" onclick="replica();" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsSlabsMI" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField><ItemTemplate><input type="checkbox" class="sel" value='<%# Eval("IDLOTE") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3 líq." />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsSlabsMI" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.IDLOTE, A.NUMBLORIGEM, REPLACE(A.DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, A.QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL A(NOLOCK) JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=A.IDLOTE AND T.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODCOLIGADA=@CODCOLIGADA AND A.DESCRICAOLOTE LIKE 'BLOCO%' ORDER BY A.DESCRICAOLOTE, A.NUMBLORIGEM">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        $.getJSON('singledit.aspx', { get: 'getquerysql', sql: 'outrascoligadas' }, function (r) {
            $.each(r, function (i, c) { $('#coligadadestino').append($('<option>').val(c.CODCOLIGADA).text(c.CODCOLIGADA + ' - ' + c.NOME)); });
        });
        function replica() {
            var blocos = $('.sel:checked').map(function () { return this.value; }).get();
            if (!blocos.length || !$('#coligadadestino').val() || !$('#dataestoque').val()) { toastr.warning('Marque os blocos e informe a coligada e a data !'); return; }
            $.post('webservices.asmx/ReplicaBlocos', { usuario: geraluser, coligadaorigem: '<%= Session["codcoligada"] %>', coligadadestino: $('#coligadadestino').val(),
                blocos: '(' + blocos.join(',') + ')', dataestoque: $('#dataestoque').val().replace(/-/g, '') }, function (x) {
                var r = $(x).find('string').text();
                if (r != 'true') toastr.warning(r); else { toastr.success(blocos.length + ' bloco(s) replicado(s) !'); $('.sel').prop('checked', false); }
            });
        }
    </script>
</asp:Content>

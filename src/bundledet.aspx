<%@ Page Title="Cavalete" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="bundledet.aspx.cs" Inherits="Zaltator.bundledet" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Cavalete <asp:Label ID="lbl" runat="server" /> <a href="bundleprod.aspx?bundle=<%: HttpUtility.UrlEncode(Request.QueryString["bundle"]) %>">Editar</a></h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsCavalete" EmptyDataText="Cavalete não encontrado.">
            <ItemTemplate>
                <p>Material: <%# Eval("DESCRICAO") %> | Bloco: <%# Eval("BLOCO") %> | Espessura: <%# Eval("ESPESSURA") %> | Qualidade: <%# Eval("QUALIDADE") %> | Localização: <%# Eval("CODLOCCAVALETE") %></p>
                <p>Chapas: <span id="qtdchapas"><%# Eval("QTDEMAXLOTES") %></span> | M2: <span id="totalm2"><%# Eval("TOTALM2") %></span> | Peso bruto: <%# Eval("PESOBRUTO") %> | Peso líquido: <%# Eval("PESOLIQUIDO") %>
                    | Criado em <%# Eval("DATACRIACAO") %> por <%# Eval("USUARIOCRIACAO") %> | <%# Eval("OBSERVACAO") %></p>
                <asp:GridView ID="GridView1" runat="server" DataSourceID="dsSlabs" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                    <Columns>
                        <asp:TemplateField HeaderText="Chapa"><ItemTemplate><span class="chapa" data-idlote='<%# Eval("IDLOTE") %>'><%# Eval("RGLOTE") %></span></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                        <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp." />
                        <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt." />
                        <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                        <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                        <asp:BoundField DataField="CODLOCALIZACAO" HeaderText="Localização" />
                        <asp:BoundField DataField="DEFEITOS" HeaderText="Defeitos" />
                        <asp:TemplateField><ItemTemplate>
                            <a href='bundledef.aspx?slab=<%# HttpUtility.UrlEncode(Eval("RGLOTE").ToString()) %>&idlote=<%# Eval("IDLOTE") %>&bundle=<%# HttpUtility.UrlEncode(Eval("CODCAVALETE").ToString()) %>'>RDC</a>
                        </ItemTemplate></asp:TemplateField>
                    </Columns>
                </asp:GridView>
            </ItemTemplate>
        </asp:FormView>
        <p>Alterar as chapas: qualidade <select id="codclassificacao"><option value=""></option></select> localização <select id="codlocalizacao"><option value=""></option></select>
            <input type="button" value="Alterar" onclick="altera();" /></p>
        <asp:SqlDataSource ID="dsCavalete" runat="server" OnSelecting="dsCavalete_Selecting"
            SelectCommand="SELECT C.*, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=C.CODCLASSIFICACAO) QUALIDADE FROM ZCAVALETE C(NOLOCK) WHERE C.CODCAVALETE=@CODCAVALETE AND C.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:Parameter Name="CODCAVALETE" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsSlabs" runat="server" OnSelecting="dsSlabs_Selecting"
            SelectCommand="SELECT Z.IDLOTE, Z.RGLOTE, Z.CODCAVALETE, Z.DESCRICAOLOTE, Z.COMPRIMENTOLIQUIDO, Z.ALTURALIQUIDA, Z.QUANTIDADELIQUIDA, Z.CODLOCALIZACAO, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=Z.CODCLASSIFICACAO) QUALIDADE, (SELECT COUNT(*) FROM ZSDDEFCHAPA D(NOLOCK) WHERE D.IDLOTE=Z.IDLOTE AND D.CODCOLIGADA=Z.CODCOLIGADA) DEFEITOS FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE Z.CODCAVALETE=@CODCAVALETE AND Z.CODCOLIGADA=@CODCOLIGADA ORDER BY Z.RGLOTE">
            <SelectParameters><asp:Parameter Name="CODCAVALETE" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZCLASSIFICACAO', campos: 'CODCLASSIFICACAO CODIGO, DESCRICAO' }, function (r) {
            $.each(r, function (i, e) { $('#codclassificacao').append($('<option>').val(e.CODIGO).text(e.DESCRICAO)); });
        });
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'ZLOCALIZACAO', campos: 'CODLOCALIZACAO CODIGO, DESCRICAO', key: JSON.stringify({ CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
            $.each(r, function (i, e) { $('#codlocalizacao').append($('<option>').val(e.CODIGO).text(e.DESCRICAO)); });
        });
        // características das chapas do cavalete (SaveRecord "ChangeSlabsProcess" de webservices)
        function altera() {
            var x = '<NewDataSet><CARACTERISTICAS><codclassificacao>' + $('#codclassificacao').val() + '</codclassificacao><codlocalizacao>' + $('#codlocalizacao').val()
                + '</codlocalizacao><codfrente></codfrente><comprimento></comprimento><altura></altura><padrao1></padrao1><padrao2></padrao2><padrao3></padrao3><tratmat></tratmat><ocorreaprov></ocorreaprov></CARACTERISTICAS>';
            $('.chapa').each(function () { x += '<CHAPAS><IDLOTE>' + $(this).data('idlote') + '</IDLOTE></CHAPAS>'; });
            $.post('webservices.asmx/SaveRecord', { dataserver: 'ChangeSlabsProcess', xmldata: x + '</NewDataSet>', context: geraluser + ';NEW=false' }, function (r) {
                if ($(r).text() == 'true') location.reload(); else toastr.warning($(r).text());
            });
        }
    </script>
</asp:Content>

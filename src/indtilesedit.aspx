<%@ Page Title="OP de recortados" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="indtilesedit.aspx.cs" Inherits="Zaltator.indtilesedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>OP de recortados <span id="numordem"></span> <small id="dscstatus"></small></h3>
        <asp:HiddenField ID="status" runat="server" />
        <input type="hidden" name="codordem" id="codordem" />
        <p>Horímetro inicial: <input id="horimetro1" /> Horímetro final: <input id="horimetro2" /></p>
        <p>Início: <input id="dtinicio" type="datetime-local" /> Fim: <input id="dtfim" type="datetime-local" />
            Descrição: <input id="descordem" />
            Terceirizado: <select id="terceirizado"><option value="N">Não</option><option value="S">Sim</option></select>
            <input type="button" value="Salvar" onclick="salvar();" /></p>
        <p><asp:Button ID="btnconcluir" runat="server" Text="Iniciar apontamento / Concluir" OnClick="concluirserrada" />
            <input type="button" value="Entrada no estoque" onclick="abre('movestoque.aspx?service=in&source=Recortados&order=');" />
            <input type="button" value="Baixa de estoque" onclick="abre('movestoque.aspx?service=out&source=Recortados&order=');" />
            <input type="button" value="Materiais" onclick="window.open('listmatrecortados.aspx', '_blank', 'width=900,height=600');" /></p>

        <h4>Chapas</h4>
        <p>Chapa (RG): <asp:TextBox ID="buscabloco" runat="server" />
            <asp:UpdatePanel ID="UpdatePanel6" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btndfd" runat="server" Text="Buscar" OnClick="listabloco" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="dropdownpanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:ListBox ID="listachapas" runat="server" DataSourceID="dsAptBloco" DataTextField="BLOCO" DataValueField="IDLOTE" SelectionMode="Multiple" Rows="6" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="updatepanel4" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="Button1" runat="server" Text="Adicionar chapas" OnClick="inserebloco" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="updatepanel10" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="RGLOTE" HeaderText="Chapa" />
                    <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                    <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                    <asp:TemplateField HeaderText="Consumo"><ItemTemplate>
                        <input name='Z@<%# Eval("IDLOTE") %>' size="6" value='<%# Eval("CONSUMO") %>' />
                        <asp:Button ID="btnchangeqtd" runat="server" Text="Alterar" CommandArgument='<%# Eval("IDLOTE") %>' OnClick="changeqtd" />
                        <asp:Button ID="btnremovebloco" runat="server" Text="Remover" CommandArgument='<%# Eval("IDLOTE") %>' OnClick="removebloco" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
            <h4>Peças produzidas</h4>
            <asp:UpdatePanel ID="updatepanel13" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <p>Produto: <asp:DropDownList ID="DropDownList6" runat="server" DataSourceID="dsProdutoAcabado" DataTextField="NOMEFANTASIA" DataValueField="IDPRD"
                        AutoPostBack="true" OnSelectedIndexChanged="DropDownList6_SelectedIndexChanged" />
                    Lote novo: <asp:TextBox ID="novolote" runat="server" Width="80" />
                    Lote existente: <asp:TextBox ID="completelote" runat="server" Width="80" /><asp:HiddenField ID="idloteexistente" runat="server" /></p>
            </ContentTemplate></asp:UpdatePanel>
            <asp:UpdatePanel ID="UpdatePanel9" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <p><asp:Button ID="btnlotes" runat="server" Text="Lotes do produto" OnClick="listalote" />
                    <asp:DropDownList ID="dpLotes" runat="server" DataSourceID="dsLotesDisponiveis" DataTextField="NUMLOTE" DataValueField="IDLOTE"
                        onchange="$('#idloteexistente').val(this.value); $('#completelote').val(this.options[this.selectedIndex].text);" />
                    Unidades: <asp:TextBox ID="qtdund" runat="server" Width="50" /><asp:Button ID="Button8" runat="server" Text="un" Enabled="false" />
                    Comprimento: <asp:TextBox ID="comprimento" runat="server" Width="60" /><asp:Button ID="Button9" runat="server" Text="m" Enabled="false" />
                    Largura: <asp:TextBox ID="altura" runat="server" Width="60" /><asp:Button ID="Button10" runat="server" Text="m" Enabled="false" /></p>
            </ContentTemplate></asp:UpdatePanel>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="updatepanel11" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="Button11" runat="server" Text="Apontar peças" OnClick="inserepa" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="updatepanel12" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView5" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" ShowFooter="true" AutoGenerateColumns="false"
                OnRowDataBound="GridView5_RowDataBound" OnDataBound="GridView5_DataBound">
                <Columns>
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="NUMEROLOTE" HeaderText="Lote" />
                    <asp:BoundField DataField="COMPRIMENTO" HeaderText="Comprimento" />
                    <asp:BoundField DataField="ALTURA" HeaderText="Largura" />
                    <asp:BoundField DataField="ESPESSURA" HeaderText="Espessura" />
                    <asp:BoundField DataField="QTDUND" HeaderText="Unidades" />
                    <asp:BoundField DataField="M2UND" HeaderText="M2 unidade" />
                    <asp:BoundField DataField="M2" HeaderText="M2" />
                    <asp:BoundField DataField="IDLOTE" HeaderText="Id lote" />
                    <asp:BoundField DataField="CODESTRUTURA" HeaderText="Ficha" />
                    <asp:TemplateField><ItemTemplate>
                        <a href="#" onclick="window.open('linetempedit.aspx?id=<%# Eval("IDPRD") %>', '_blank', 'width=600,height=400'); return false;">Medidas</a>
                        <asp:Button ID="btnremovepa" runat="server" Text="Remover" CommandArgument='<%# Eval("ID") %>' OnClick="removepa" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>

        <h4>Consumo</h4>
        <p>Produto: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsCombo" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" />
            Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" />
            <asp:UpdatePanel ID="updatepanelbutton1" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btnconfmodalconsumo" runat="server" Text="Apontar" OnClick="insereitem" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsConsumo" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                    <asp:BoundField DataField="EFETIVADO" HeaderText="Efetivado" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremoveitem" runat="server" Text="Remover" CommandArgument='<%# Eval("IDATVORDEMMATERIAPRIMA") %>' OnClick="removeitem" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>

        <h4>Mão de obra</h4>
        <p><asp:DropDownList ID="DropDownList2" runat="server" DataSourceID="dsAptMaoObra" DataTextField="NOMEFUNC" DataValueField="CODMO" />
            Início: <asp:TextBox ID="modaldthrinicio" runat="server" TextMode="DateTimeLocal" />
            Fim: <asp:TextBox ID="modaldthrfinal" runat="server" TextMode="DateTimeLocal" />
            <asp:UpdatePanel ID="updatepanel2" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button3" runat="server" Text="Apontar" OnClick="inseremaoobra" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel5" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView3" runat="server" DataSourceID="dsMaoObra" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="NOMEFUNC" HeaderText="Nome" />
                    <asp:BoundField DataField="DTHRINICIAL" HeaderText="Início" />
                    <asp:BoundField DataField="DTHRFINAL" HeaderText="Fim" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremovemaoobra" runat="server" Text="Remover" CommandArgument='<%# Eval("CODMO") %>' OnClick="removemaoobra" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>

        <h4>Paradas</h4>
        <p><asp:DropDownList ID="DropDownList3" runat="server" DataSourceID="dsAptParada" DataTextField="DSCRAZAO" DataValueField="CODRAZAO" />
            Início: <asp:TextBox ID="dthrparadainicio" runat="server" TextMode="DateTimeLocal" />
            Fim: <asp:TextBox ID="dthrparadafim" runat="server" TextMode="DateTimeLocal" />
            Observação: <asp:TextBox ID="observacaoparada" runat="server" />
            <asp:UpdatePanel ID="updatepanel3" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button4" runat="server" Text="Apontar" OnClick="insereparada" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel8" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView4" runat="server" DataSourceID="dsParada" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="DSCRAZAO" HeaderText="Motivo" />
                    <asp:BoundField DataField="DTHRINICIO" HeaderText="Início" />
                    <asp:BoundField DataField="DTHRFIM" HeaderText="Fim" />
                    <asp:BoundField DataField="OBSERVACAO" HeaderText="Observação" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremoveparada" runat="server" Text="Remover" CommandArgument='<%# Eval("CODRAZAO") + ";" + Eval("DTHRINICIO") %>' OnClick="removeparada" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>

        <h4>Custo</h4>
        <asp:UpdatePanel ID="UpdatePanel15" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView6" runat="server" DataSourceID="dsCusto" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>

        <h4>Movimentos</h4>
        <asp:UpdatePanel ID="UpdatePanel14" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="btrefreshmov" runat="server" Text="Movimentos do ERP" OnClick="buscamov" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanelMov" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="tablemov" runat="server" DataSourceID="dsMov" CssClass="table" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel16" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="Button5" runat="server" Text="Baixas" OnClick="listabaixas" />
            <asp:Button ID="Button6" runat="server" Text="Entradas" OnClick="listaentradas" />
            <asp:GridView ID="GridView7" runat="server" DataSourceID="dsEntSai" CssClass="table" />
        </ContentTemplate></asp:UpdatePanel>

        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT K.IDLOTE, Z.RGLOTE, Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA, (SELECT SUM(QUANTIDADE) FROM KATVORDEMMP M(NOLOCK) WHERE M.IDLOTE=K.IDLOTE AND M.CODORDEM=K.CODORDEM AND M.CODCOLIGADA=K.CODCOLIGADA) CONSUMO FROM ZKITEMMP K(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=K.IDLOTE AND Z.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY Z.RGLOTE">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptBloco" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT Z.IDLOTE, RGLOTE+' - '+DESCRICAOLOTE BLOCO FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@codfilial AND T.CODLOC=@codloc AND SALDOFISICO2>0.1 WHERE Z.CODCOLIGADA=@codcoligada AND DESCRICAOLOTE NOT LIKE 'BLOCO%' AND RGLOTE LIKE @busca AND Z.IDLOTE NOT IN (SELECT IDLOTE FROM ZKITEMMP(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND CODORDEM=@codordem)">
            <SelectParameters><asp:Parameter Name="codfilial" /><asp:Parameter Name="codloc" /><asp:Parameter Name="codcoligada" /><asp:Parameter Name="busca" /><asp:Parameter Name="codordem" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsProdutoAcabado" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsProdutoAcabado_Selecting"
            SelectCommand="SELECT 0 IDPRD, ' Selecione o produto' NOMEFANTASIA UNION ALL SELECT T.IDPRD, T.NOMEFANTASIA FROM TPRD T(NOLOCK) WHERE T.IDPRD IN (SELECT E.IDPRODUTO FROM KESTRUTURA E(NOLOCK) JOIN KCOMPONENTE C(NOLOCK) ON C.CODESTRUTURA=E.CODESTRUTURA AND C.CODCOLIGADA=E.CODCOLIGADA WHERE E.FINALIDADE=3 AND E.STATUSESTR=1 AND E.CODCOLIGADA=T.CODCOLIGADA AND C.IDPRODUTO IN (SELECT IDPRD FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=T.CODCOLIGADA)) AND T.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsCarga_Selecting"
            SelectCommand="SELECT Z.ID, Z.IDPRD, T.NOMEFANTASIA, Z.NUMEROLOTE, Z.COMPRIMENTO, Z.ALTURA, Z.ESPESSURA, Z.QTDUND, ROUND(Z.COMPRIMENTO*Z.ALTURA,3) M2UND, ROUND(Z.QTDUND*Z.COMPRIMENTO*Z.ALTURA,3) M2, Z.IDLOTE, Z.CODESTRUTURA FROM ZKITEMPA Z(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=Z.IDPRD AND T.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODORDEM=@CODORDEM AND Z.CODCOLIGADA=@CODCOLIGADA ORDER BY Z.ID">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsLotesDisponiveis" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT Z.IDLOTE, RGLOTE NUMLOTE FROM ZLOTEPRDCOMPL Z(NOLOCK) WHERE Z.CODCOLIGADA=@codcoligada AND Z.IDPRD=@idprd ORDER BY NUMLOTE">
            <SelectParameters><asp:Parameter Name="codcoligada" /><asp:Parameter Name="idprd" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsConsumo_Selecting"
            SelectCommand="SELECT M.IDATVORDEMMATERIAPRIMA, T.CODIGOPRD, T.NOMEFANTASIA, M.QUANTIDADE, M.EFETIVADO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT T.IDPRD, T.NOMEFANTASIA FROM KCOMPONENTE K(NOLOCK) JOIN KESTRUTURA E(NOLOCK) ON E.CODESTRUTURA=K.CODESTRUTURA AND E.CODCOLIGADA=K.CODCOLIGADA JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRODUTO AND T.CODCOLIGADA=K.CODCOLIGADA WHERE E.FINALIDADE=3 AND E.STATUSESTR=1 AND K.OBRIGASERMATERIAPRIMA=0 AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY T.NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMaoObra" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMaoObra_Selecting"
            SelectCommand="SELECT A.CODMO, B.NOMEFUNC, A.DTHRINICIAL, A.DTHRFINAL FROM KMAOOBRAALOC A(NOLOCK) LEFT JOIN KMAOOBRA B(NOLOCK) ON B.CODMO=A.CODMO AND B.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODORDEM=@CODORDEM AND A.CODCOLIGADA=@CODCOLIGADA ORDER BY A.DTHRINICIAL">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptMaoObra" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODMO, NOMEFUNC FROM KMAOOBRA(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY NOMEFUNC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsParada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsParada_Selecting"
            SelectCommand="SELECT P.CODRAZAO, R.DSCRAZAO, P.DTHRINICIO, P.DTHRFIM, P.OBSERVACAO FROM KPARADAATV P(NOLOCK) LEFT JOIN KRAZAOPARADA R(NOLOCK) ON R.CODRAZAO=P.CODRAZAO AND R.CODCOLIGADA=P.CODCOLIGADA WHERE P.CODORDEM=@CODORDEM AND P.CODCOLIGADA=@CODCOLIGADA ORDER BY P.DTHRINICIO">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptParada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODRAZAO, DSCRAZAO FROM KRAZAOPARADA(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DSCRAZAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCusto" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsCusto_Selecting"
            SelectCommand="SELECT T.NOMEFANTASIA PRODUTO, SUM(M.QUANTIDADE) QUANTIDADE, SUM(M.QUANTIDADE*COALESCE(M.CUSTOMP,0)) CUSTO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA GROUP BY T.NOMEFANTASIA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsEntSai" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODIGOPRD, NOMEFANTASIA, CODUNDCONTROLE, ABS(QTDE) QUANTIDADE, LOTE IDLOTE FROM KMOVESTOQUE A(NOLOCK) JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODORDEM=@codordem AND QTDE>0 AND TPRD.CODCOLIGADA=@codcoligada ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:Parameter Name="codordem" /><asp:Parameter Name="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV FROM TMOV(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@codordem)">
            <SelectParameters><asp:Parameter Name="codcoligada" /><asp:Parameter Name="codordem" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        var ordem = new URLSearchParams(location.search).get('order') || '-1';
        var situacao = { '0': 'Criada', '2': 'Liberada', '3': 'Apontamento', '5': 'Concluída' };
        function abre(url) { window.open(url + encodeURIComponent(ordem), '_blank', 'width=1000,height=700'); }
        function dh(v) {
            if (!v) return '';
            var d = new Date(parseInt(v.substr(6))), p = function (n) { return ('0' + n).slice(-2); };
            return d.getFullYear() + '-' + p(d.getMonth() + 1) + '-' + p(d.getDate()) + 'T' + p(d.getHours()) + ':' + p(d.getMinutes());
        }
        function q(id) { return "'" + $('#' + id).val().replace(/'/g, "''") + "'"; }
        function salvar() {
            var nova = ordem == '-1', cod = nova ? novaordem : ordem;
            $.post('webservices.asmx/postrecortados', {
                campos: ', HORIMETRO1=' + q('horimetro1') + ', HORIMETRO2=' + q('horimetro2') + ', DSCORDEM=' + q('descordem') + ', TERCEIRIZADO=' + q('terceirizado'),
                codordem: cod, codcoligada: '<%= Session["codcoligada"] %>', tipo: nova ? 'insert' : 'update', user: geraluser,
                horimetro1: $('#horimetro1').val(), horimetro2: $('#horimetro2').val(), dtinicio: $('#dtinicio').val(),
                dtfim: $('#dtfim').val(), descordem: $('#descordem').val(), terceirizado: $('#terceirizado').val()
            }, function (x) {
                var r = $(x).find('string').text();
                if (r != 'true') toastr.warning(r);
                else if (nova) location.href = 'indtilesedit.aspx?order=' + encodeURIComponent(cod);
                else toastr.success('OP gravada !');
            });
        }
        $(function () {
            if (ordem == '-1') { $('#numordem').text(novaordem); $('#codordem').val(novaordem); $('#dscstatus').text('Nova'); return; }
            $('#numordem').text(ordem); $('#codordem').val(ordem);
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'KORDEM', campos: 'HORIMETRO1, HORIMETRO2, DTHRINICIALEFET, DTHRFINALEFET, DSCORDEM, TERCEIRIZADO, STATUS',
                key: JSON.stringify({ CODORDEM: ordem, CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
                if (!r.length) return;
                $('#horimetro1').val(r[0].HORIMETRO1); $('#horimetro2').val(r[0].HORIMETRO2);
                $('#dtinicio').val(dh(r[0].DTHRINICIALEFET)); $('#dtfim').val(dh(r[0].DTHRFINALEFET)); $('#descordem').val(r[0].DSCORDEM);
                $('#terceirizado').val(r[0].TERCEIRIZADO); $('#status').val(r[0].STATUS); $('#dscstatus').text(situacao[r[0].STATUS]);
            });
        });
    </script>
</asp:Content>

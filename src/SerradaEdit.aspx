<%@ Page Title="Serrada" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="SerradaEdit.aspx.cs" Inherits="Zaltator.serradaedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Serrada <span id="numordem"></span> <small id="dscstatus"></small></h3>
        <asp:HiddenField ID="status" runat="server" />
        <input type="hidden" name="codordem" id="codordem" />
        <p>Tear: <input id="tear" /> <a href="#" onclick="window.open('listtear.aspx', 'tear', 'width=600,height=500'); return false;">Teares</a>
            Horímetro inicial: <input id="horimetro1" /> Horímetro final: <input id="horimetro2" /></p>
        <p>Início: <input id="dtinicio" type="datetime-local" /> Fim: <input id="dtfim" type="datetime-local" />
            Descrição: <input id="descordem" />
            Terceirizado: <select id="terceirizado"><option value="N">Não</option><option value="S">Sim</option></select>
            <input type="button" id="btnsalvar" value="Salvar" onclick="salvarserrada();" /></p>
        <p>
            <asp:Button ID="btnconcluir" runat="server" Text="Concluir" OnClick="concluirserrada" />
            <asp:Button ID="btngeranft" runat="server" Text="Gerar NFT" OnClick="geranft" />
            <input type="button" value="Gerar chapas brutas" onclick="abre('cbgenerate.aspx?order=');" />
            <input type="button" value="Entrada no estoque" onclick="abre('movestoque.aspx?service=in&source=Serrada&order=');" />
            <input type="button" value="Baixa de estoque" onclick="abre('movestoque.aspx?service=out&source=Serrada&order=');" />
            <input type="button" value="Consumo por ficha" onclick="abre('listaficha.aspx?order=');" />
            <input type="button" value="Etiquetas" onclick="abre('serradalabel.aspx?type=op&ordem=');" />
        </p>

        <h4>Blocos</h4>
        <p>Bloco: <asp:TextBox ID="buscabloco" runat="server" />
            <asp:UpdatePanel ID="UpdatePanel6" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btndfd" runat="server" Text="Buscar" OnClick="listabloco" />
            </ContentTemplate></asp:UpdatePanel>
            <asp:UpdatePanel ID="dropdownpanel" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:DropDownList ID="DropDownList4" runat="server" DataSourceID="dsAptBloco" DataTextField="BLOCO" DataValueField="IDLOTE" />
            </ContentTemplate></asp:UpdatePanel></p>
        <p>Chapas: <asp:TextBox ID="qtdchapa1" runat="server" Width="50" /> <select name="espchapa1" class="esp"></select>
            <asp:TextBox ID="qtdchapa2" runat="server" Width="50" /> <select name="espchapa2" class="esp"></select>
            <asp:TextBox ID="qtdchapa3" runat="server" Width="50" /> <select name="espchapa3" class="esp"></select>
            <asp:TextBox ID="qtdchapa4" runat="server" Width="50" /> <select name="espchapa4" class="esp"></select>
            <asp:UpdatePanel ID="updatepanel4" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button1" runat="server" Text="Adicionar bloco" OnClick="inserebloco" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="updatepanel10" runat="server" UpdateMode="Conditional" OnDataBinding="updatepanel10_DataBinding"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="RGLOTE" HeaderText="Bloco" />
                    <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                    <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3" />
                    <asp:BoundField DataField="QTDCHAPA1" HeaderText="Chapas" /><asp:BoundField DataField="ESPCHAPA1" HeaderText="Esp." />
                    <asp:BoundField DataField="QTDCHAPA2" HeaderText="Chapas" /><asp:BoundField DataField="ESPCHAPA2" HeaderText="Esp." />
                    <asp:BoundField DataField="QTDCHAPA3" HeaderText="Chapas" /><asp:BoundField DataField="ESPCHAPA3" HeaderText="Esp." />
                    <asp:BoundField DataField="QTDCHAPA4" HeaderText="Chapas" /><asp:BoundField DataField="ESPCHAPA4" HeaderText="Esp." />
                    <asp:TemplateField><ItemTemplate>
                        <a href="#" onclick="$('#idblocoalterado').val('<%# Eval("IDLOTE") %>'); return false;">Reconfigurar</a>
                        <asp:Button ID="btnremovebloco" runat="server" Text="Remover" CommandArgument='<%# Eval("IDLOTE") %>' OnClick="removebloco" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <p>Reconfigurar bloco: <asp:HiddenField ID="idblocoalterado" runat="server" />
            <asp:TextBox ID="qtdchapa1b" runat="server" Width="50" /> <select name="espchapa1b" class="esp"></select>
            <asp:TextBox ID="qtdchapa2b" runat="server" Width="50" /> <select name="espchapa2b" class="esp"></select>
            <asp:TextBox ID="qtdchapa3b" runat="server" Width="50" /> <select name="espchapa3b" class="esp"></select>
            <asp:TextBox ID="qtdchapa4b" runat="server" Width="50" /> <select name="espchapa4b" class="esp"></select>
            <asp:UpdatePanel ID="updatepanel15" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button8" runat="server" Text="Gravar" OnClick="reconfigurabloco" />
            </ContentTemplate></asp:UpdatePanel></p>

        <h4>Consumo</h4>
        <p>Produto: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsCombo" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" />
            Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" />
            <asp:UpdatePanel ID="updatepanelbutton1" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btnconfmodalconsumo" runat="server" Text="Apontar" OnClick="insereitem" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional" OnDataBinding="UpdatePanel1_DataBinding"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsConsumo" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                    <asp:BoundField DataField="EFETIVADO" HeaderText="Efetivado" />
                    <asp:BoundField DataField="RECCREATEDBY" HeaderText="Usuário" />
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
                    <asp:BoundField DataField="CODMO" HeaderText="Código" />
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
        <p>Filtro: <asp:DropDownList ID="DropDownList6" runat="server" DataSourceID="dsAptParada" DataTextField="DSCRAZAO" DataValueField="CODRAZAO"
                OnSelectedIndexChanged="DropDownList6_SelectedIndexChanged" /></p>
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
                        <asp:Button ID="btneditparada" runat="server" Text="Editar" CommandArgument='<%# Eval("IDPARADAATV") %>' OnClick="showeditparada"
                            OnClientClick='<%# "$(\"#paradaidparadaatv\").val(\"" + Eval("IDPARADAATV") + "\");" %>' />
                        <asp:Button ID="btnremoveparada" runat="server" Text="Remover" CommandArgument='<%# Eval("CODRAZAO") + ";" + Eval("DTHRINICIO") %>' OnClick="removeparada" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <p>Editar parada: <asp:TextBox ID="paradaidparadaatv" runat="server" Width="50" />
            <asp:DropDownList ID="DropDownList5" runat="server" DataSourceID="dsAptParada" DataTextField="DSCRAZAO" DataValueField="CODRAZAO" />
            Início: <asp:TextBox ID="paradadthrinicio" runat="server" TextMode="DateTimeLocal" />
            Fim: <asp:TextBox ID="paradadthrfim" runat="server" TextMode="DateTimeLocal" />
            Observação: <asp:TextBox ID="paradaobservacao" runat="server" />
            <asp:UpdatePanel ID="updatepanel11" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button2" runat="server" Text="Gravar" OnClick="editaparada" />
            </ContentTemplate></asp:UpdatePanel></p>

        <h4>Custo</h4>
        <asp:UpdatePanel ID="UpdatePanel9" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView5" runat="server" DataSourceID="dsCusto" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>

        <h4>Movimentos</h4>
        <asp:UpdatePanel ID="UpdatePanel7" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="btrefreshmov" runat="server" Text="Movimentos do ERP" OnClick="buscamov" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanelMov" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="tablemov" runat="server" DataSourceID="dsMov" CssClass="table" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel12" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="Button5" runat="server" Text="Baixas" OnClick="listabaixas" />
            <asp:Button ID="Button6" runat="server" Text="Entradas" OnClick="listaentradas" />
            <asp:GridView ID="GridView6" runat="server" DataSourceID="dsEntSai" CssClass="table" />
        </ContentTemplate></asp:UpdatePanel>

        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT K.IDLOTE, Z.RGLOTE, Z.DESCRICAOLOTE, Z.QUANTIDADELIQUIDA, K.QTDCHAPA1, K.QTDCHAPA2, K.QTDCHAPA3, K.QTDCHAPA4, K.ESPCHAPA1, K.ESPCHAPA2, K.ESPCHAPA3, K.ESPCHAPA4 FROM ZKITEMMP K(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=K.IDLOTE AND Z.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptBloco" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT Z.IDLOTE, RGLOTE+' - '+DESCRICAOLOTE+' - '+CAST(COALESCE(Z.QUANTIDADELIQUIDA,0) AS VARCHAR)+' M3' BLOCO FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@CODFILIAL AND T.CODLOC=@CODLOC AND SALDOFISICO2>0.5 WHERE Z.CODCOLIGADA=@CODCOLIGADA AND DESCRICAOLOTE LIKE 'BLOCO%' AND RGLOTE=@FILTRORGLOTE AND Z.IDLOTE NOT IN (SELECT IDLOTE FROM ZKITEMMP(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODORDEM=@FILTROORDEM)">
            <SelectParameters><asp:SessionParameter Name="CODFILIAL" SessionField="codfilial" /><asp:SessionParameter Name="CODLOC" SessionField="codlocindustria" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:Parameter Name="FILTRORGLOTE" /><asp:Parameter Name="FILTROORDEM" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsConsumo_Selecting"
            SelectCommand="SELECT M.IDATVORDEMMATERIAPRIMA, T.CODIGOPRD, T.NOMEFANTASIA, M.QUANTIDADE, M.EFETIVADO, M.RECCREATEDBY FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT T.IDPRD, T.NOMEFANTASIA FROM KCOMPONENTE K(NOLOCK) JOIN KESTRUTURA E(NOLOCK) ON E.CODESTRUTURA=K.CODESTRUTURA AND E.CODCOLIGADA=K.CODCOLIGADA JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRODUTO AND T.CODCOLIGADA=K.CODCOLIGADA WHERE E.FINALIDADE=1 AND E.STATUSESTR=1 AND K.OBRIGASERMATERIAPRIMA=0 AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY T.NOMEFANTASIA">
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
            SelectCommand="SELECT P.IDPARADAATV, P.CODRAZAO, R.DSCRAZAO, P.DTHRINICIO, P.DTHRFIM, P.OBSERVACAO FROM KPARADAATV P(NOLOCK) LEFT JOIN KRAZAOPARADA R(NOLOCK) ON R.CODRAZAO=P.CODRAZAO AND R.CODCOLIGADA=P.CODCOLIGADA WHERE P.CODORDEM=@CODORDEM AND P.CODCOLIGADA=@CODCOLIGADA ORDER BY P.DTHRINICIO">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsEditParada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDPARADAATV, CODRAZAO, DTHRINICIO, DTHRFIM, OBSERVACAO FROM KPARADAATV(NOLOCK) WHERE IDPARADAATV=@IDPARADAATV">
            <SelectParameters><asp:Parameter Name="IDPARADAATV" /></SelectParameters>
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
            SelectCommand="SELECT TPRD.IDPRD, CODIGOPRD, NOMEFANTASIA, CODUNDCONTROLE, ABS(QTDE) QUANTIDADE, LOTE IDLOTE FROM KMOVESTOQUE A(NOLOCK) JOIN TPRD(NOLOCK) ON A.IDPRODUTO=TPRD.IDPRD AND TPRD.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODORDEM=@FILTROORDEM AND QTDE>0 AND TPRD.CODCOLIGADA=@CODCOLIGADA ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:Parameter Name="FILTROORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO, (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME FROM TMOV(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND (IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@FILTROORDEM) OR IDMOV IN (SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@FILTROORDEM)) ORDER BY IDMOV DESC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:Parameter Name="FILTROORDEM" /></SelectParameters>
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
        function salvarserrada() {
            var nova = ordem == '-1', cod = nova ? novaordem : ordem;
            $.post('webservices.asmx/postserrada', {
                campos: ', CODEQUIPAMENTO=' + q('tear') + ', HORIMETRO1=' + q('horimetro1') + ', HORIMETRO2=' + q('horimetro2') + ', DSCORDEM=' + q('descordem') + ', TERCEIRIZADO=' + q('terceirizado'),
                codordem: cod, codcoligada: '<%= Session["codcoligada"] %>', tipo: nova ? 'insert' : 'update', user: geraluser,
                tear: $('#tear').val(), horimetro1: $('#horimetro1').val(), horimetro2: $('#horimetro2').val(), dtinicio: $('#dtinicio').val(),
                dtfim: $('#dtfim').val(), descordem: $('#descordem').val(), terceirizado: $('#terceirizado').val()
            }, function (x) {
                var r = $(x).find('string').text();
                if (r != 'true') toastr.warning(r);
                else if (nova) location.href = 'SerradaEdit.aspx?order=' + encodeURIComponent(cod);
                else toastr.success('Serrada gravada !');
            });
        }
        $(function () {
            $.getJSON('singledit.aspx?get=getthick', function (r) {
                $.each(r, function (i, e) { $('.esp').append($('<option>').val(e.ESPESSURA).text(e.DESCRICAO)); });
            });
            if (ordem == '-1') { $('#numordem').text(novaordem); $('#codordem').val(novaordem); $('#dscstatus').text('Nova'); return; }
            $('#numordem').text(ordem); $('#codordem').val(ordem);
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'KORDEM', campos: 'CODEQUIPAMENTO, HORIMETRO1, HORIMETRO2, DTHRINICIALEFET, DTHRFINALEFET, DSCORDEM, TERCEIRIZADO, STATUS',
                key: JSON.stringify({ CODORDEM: ordem, CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
                if (!r.length) return;
                $('#tear').val(r[0].CODEQUIPAMENTO); $('#horimetro1').val(r[0].HORIMETRO1); $('#horimetro2').val(r[0].HORIMETRO2);
                $('#dtinicio').val(dh(r[0].DTHRINICIALEFET)); $('#dtfim').val(dh(r[0].DTHRFINALEFET)); $('#descordem').val(r[0].DSCORDEM);
                $('#terceirizado').val(r[0].TERCEIRIZADO); $('#status').val(r[0].STATUS); $('#dscstatus').text(situacao[r[0].STATUS]);
            });
        });
    </script>
</asp:Content>

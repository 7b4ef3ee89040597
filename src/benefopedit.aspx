<%@ Page Title="OP de beneficiamento" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="benefopedit.aspx.cs" Inherits="Zaltator.benefopedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>OP de beneficiamento <%: Request.QueryString["order"] %> <small id="dscstatus"></small></h3>
        <asp:HiddenField ID="status" runat="server" />
        <p><asp:Button ID="btnconcluir" runat="server" Text="Concluir" OnClick="concluirserrada" />
            <asp:Button ID="btngeranft" runat="server" Text="Gerar NFT" OnClick="geranft" /></p>

        <h4>Beneficiamentos</h4>
        <asp:GridView ID="GridBenef" runat="server" DataSourceID="dsBenef" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="ID" HeaderText="Id" />
                <asp:BoundField DataField="CODEQUIPAMENTO" HeaderText="Politriz" />
                <asp:BoundField DataField="CHAPAS" HeaderText="Chapas" />
                <asp:BoundField DataField="ESTAGIODESTINO" HeaderText="Estágio" />
                <asp:TemplateField HeaderText="Início"><ItemTemplate><input type="datetime-local" class="h1" data-id='<%# Eval("ID") %>' value='<%# Eval("DTHRINI", "{0:yyyy-MM-ddTHH:mm}") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Fim"><ItemTemplate><input type="datetime-local" class="h2" value='<%# Eval("DTHRFIM", "{0:yyyy-MM-ddTHH:mm}") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField><ItemTemplate><input type="button" value="Excluir" onclick="remove('<%# Eval("ID") %>');" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p><input type="button" value="Gravar horários" onclick="horarios();" /></p>

        <h4>Consumo</h4>
        <p>Beneficiamento: <asp:DropDownList ID="dpBeneficiamento" runat="server" DataSourceID="dsBenef" DataTextField="DESCRICAO" DataValueField="ID" />
            Produto: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsCombo" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" />
            Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" />
            <asp:UpdatePanel ID="updatepanelbutton1" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btnconfmodalconsumo" runat="server" Text="Apontar" OnClick="insereitem" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional" OnDataBinding="UpdatePanel1_DataBinding"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsConsumo" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="IDATVMPRELAC" HeaderText="Beneficiamento" />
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

        <h4>Máquina e mão de obra</h4>
        <p>Beneficiamento: <asp:DropDownList ID="DropDownList4" runat="server" DataSourceID="dsBenef" DataTextField="DESCRICAO" DataValueField="ID" />
            <asp:DropDownList ID="DropDownList2" runat="server" DataSourceID="dsAptMaoObra" DataTextField="NOMEFUNC" DataValueField="CODMO" />
            <asp:UpdatePanel ID="updatepanel2" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button3" runat="server" Text="Apontar" OnClick="inseremaoobra" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel5" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView3" runat="server" DataSourceID="dsMaoObra" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="INDICEPROCESSO" HeaderText="Beneficiamento" />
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
        <p>Beneficiamento: <asp:DropDownList ID="DropDownList5" runat="server" DataSourceID="dsBenef" DataTextField="DESCRICAO" DataValueField="ID" />
            <asp:DropDownList ID="DropDownList3" runat="server" DataSourceID="dsAptParada" DataTextField="DSCRAZAO" DataValueField="CODRAZAO" />
            Início: <asp:TextBox ID="dthrparadainicio" runat="server" TextMode="DateTimeLocal" />
            Fim: <asp:TextBox ID="dthrparadafim" runat="server" TextMode="DateTimeLocal" />
            Observação: <asp:TextBox ID="observacaoparada" runat="server" />
            <asp:UpdatePanel ID="updatepanel3" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button4" runat="server" Text="Apontar" OnClick="insereparada" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel8" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView4" runat="server" DataSourceID="dsParada" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="CODAGENTE" HeaderText="Beneficiamento" />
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
        <asp:UpdatePanel ID="UpdatePanel9" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView5" runat="server" DataSourceID="dsCusto" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>

        <h4>Movimentos</h4>
        <asp:UpdatePanel ID="UpdatePanel7" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="btrefreshmov" runat="server" Text="Atualizar" OnClick="buscamov" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanelMov" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="tablemov" runat="server" DataSourceID="dsMov" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>

        <h4>Repasses</h4>
        <asp:UpdatePanel ID="UpdatePanel6" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="Button2" runat="server" Text="Atualizar" OnClick="getRepasses" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanelRepasse" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridRepasse" runat="server" DataSourceID="dsRepasse" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>

        <asp:SqlDataSource ID="dsBenef" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT ID, CODEQUIPAMENTO, CHAPAS, ESTAGIODESTINO, DTHRINI, DTHRFIM, CAST(ID AS VARCHAR)+' - '+COALESCE(CODEQUIPAMENTO,'')+' - chapas '+COALESCE(CHAPAS,'') DESCRICAO FROM ZZALTATOR404(NOLOCK) WHERE BLOCO=@BLOCO AND CODCOLIGADA=@CODCOLIGADA ORDER BY ID">
            <SelectParameters><asp:Parameter Name="BLOCO" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsConsumo_Selecting"
            SelectCommand="SELECT M.IDATVORDEMMATERIAPRIMA, M.IDATVMPRELAC, T.CODIGOPRD, T.NOMEFANTASIA, M.QUANTIDADE, M.EFETIVADO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT T.IDPRD, T.NOMEFANTASIA FROM KCOMPONENTE K(NOLOCK) JOIN KESTRUTURA E(NOLOCK) ON E.CODESTRUTURA=K.CODESTRUTURA AND E.CODCOLIGADA=K.CODCOLIGADA JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRODUTO AND T.CODCOLIGADA=K.CODCOLIGADA WHERE E.FINALIDADE=2 AND E.STATUSESTR=1 AND K.OBRIGASERMATERIAPRIMA=0 AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY T.NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMaoObra" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMaoObra_Selecting"
            SelectCommand="SELECT A.INDICEPROCESSO, A.CODMO, B.NOMEFUNC, A.DTHRINICIAL, A.DTHRFINAL FROM KMAOOBRAALOC A(NOLOCK) LEFT JOIN KMAOOBRA B(NOLOCK) ON B.CODMO=A.CODMO AND B.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODORDEM=@CODORDEM AND A.CODCOLIGADA=@CODCOLIGADA ORDER BY A.INDICEPROCESSO">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptMaoObra" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODMO, NOMEFUNC FROM KMAOOBRA(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY NOMEFUNC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsParada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsParada_Selecting"
            SelectCommand="SELECT P.CODAGENTE, P.CODRAZAO, R.DSCRAZAO, P.DTHRINICIO, P.DTHRFIM, P.OBSERVACAO FROM KPARADAATV P(NOLOCK) LEFT JOIN KRAZAOPARADA R(NOLOCK) ON R.CODRAZAO=P.CODRAZAO AND R.CODCOLIGADA=P.CODCOLIGADA WHERE P.CODORDEM=@CODORDEM AND P.CODCOLIGADA=@CODCOLIGADA ORDER BY P.DTHRINICIO">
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
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO, (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME FROM TMOV(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND IDMOV IN (SELECT IDMOV FROM ZPRODMOV(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@codordem) UNION ALL SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO, (SELECT NOME FROM TTMV(NOLOCK) WHERE CODTMV=TMOV.CODTMV AND CODCOLIGADA=TMOV.CODCOLIGADA) NOME FROM TMOV(NOLOCK) WHERE CODCOLIGADA=@codcoligada AND IDMOV IN (SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@codordem) ORDER BY IDMOV DESC">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /><asp:QueryStringParameter Name="codordem" QueryStringField="order" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsRepasse" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.IDLOTE, RGLOTE, DATAHORA, A.USUARIO, A.OBSERVACAO, A.RECCREATEDON, (SELECT DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE CODCOLIGADA=A.CODCOLIGADA AND CODATIVIDADE=A.CODMOTIVO) MOTIVO FROM ZREPASSE A(NOLOCK), ZLOTEPRDCOMPL B(NOLOCK) WHERE A.CODCOLIGADA=B.CODCOLIGADA AND A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=@codcoligada AND NUMBLORIGEM=@codordem ORDER BY A.RECCREATEDON">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /><asp:QueryStringParameter Name="codordem" QueryStringField="order" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        var ordem = new URLSearchParams(location.search).get('order') || '';
        var situacao = { '0': 'Criada', '2': 'Liberada', '3': 'Apontamento', '5': 'Concluída' };
        // horários de cada beneficiamento (webservices PostHorariosOP)
        function horarios() {
            var x = '<NewDataSet>';
            $('#GridBenef tbody tr').each(function () {
                if ($(this).find('.h1').length) x += '<Table><ID>' + $(this).find('.h1').data('id') + '</ID><HORARIO1>' + $(this).find('.h1').val() + '</HORARIO1><HORARIO2>' + $(this).find('.h2').val() + '</HORARIO2></Table>';
            });
            $.post('webservices.asmx/PostHorariosOP', { xml: x + '</NewDataSet>' }, function (r) {
                if ($(r).text() == 'true') toastr.success('Horários gravados !'); else toastr.warning($(r).text());
            });
        }
        // desfaz um beneficiamento: movimentos, lotes gerados, insumos, máquina e paradas (webservices RemoveBeneficiamento)
        function remove(id) {
            if (!confirm('Excluir o beneficiamento ' + id + '?')) return;
            $.post('webservices.asmx/RemoveBeneficiamento', { id: id, codusuario: geraluser }, function (r) {
                if ($(r).text() == 'true') location.reload(); else toastr.warning($(r).text() || 'Nenhum movimento excluído.');
            });
        }
        $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'KORDEM', campos: 'STATUS', key: JSON.stringify({ CODORDEM: ordem, CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
            if (r.length) { $('#status').val(r[0].STATUS); $('#dscstatus').text(situacao[r[0].STATUS]); }
        });
    </script>
</asp:Content>

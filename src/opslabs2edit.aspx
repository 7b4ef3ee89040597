<%@ Page Title="OP de sintéticos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="opslabs2edit.aspx.cs" Inherits="Zaltator.opslabs2edit" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>OP de chapas sintéticas <span id="numordem"></span> <small id="dscstatus"></small></h3>
        <asp:HiddenField ID="status" runat="server" />
        <input type="hidden" name="codordem" id="codordem" /><input type="hidden" name="tipo" id="tipo" value="update" />
        <p>Início: <input type="datetime-local" name="dthrinicialefet" id="dthrinicialefet" /> Fim: <input type="datetime-local" name="dthrfinalefet" id="dthrfinalefet" />
            Previsão: <input type="date" name="dthrfinaloriginal" id="dthrfinaloriginal" />
            Descrição: <input name="dscordem" id="dscordem" />
            Terceirizado: <select name="terceirizado" id="terceirizado"><option value="N">Não</option><option value="S">Sim</option></select>
            <asp:Button ID="btnSave" runat="server" Text="Salvar" OnClick="PostOP" OnClientClick="salvar();" /></p>
        <p><asp:Button ID="btnconcluir" runat="server" Text="Concluir" OnClick="concluirserrada" />
            <asp:Button ID="btngeranft" runat="server" Text="Gerar NFT" OnClick="geranft" />
            <input type="button" value="Gerar chapas" onclick="abre('cbsinteticslabs.aspx?order=');" />
            <input type="button" value="Entrada no estoque" onclick="abre('movestoque.aspx?service=in&source=Sinteticos&order=');" />
            <input type="button" value="Baixa de estoque" onclick="abre('movestoque.aspx?service=out&source=Sinteticos&order=');" />
            <input type="button" value="Chapas" onclick="abre('slabs2.aspx?order=');" /></p>

        <h4>Produto acabado</h4>
        <p><asp:UpdatePanel ID="UpdatePanel6" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btndfd" runat="server" Text="Produtos" OnClick="listabloco" />
            </ContentTemplate></asp:UpdatePanel>
            <asp:UpdatePanel ID="dropdownpanel" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:DropDownList ID="DropDownList4" runat="server" DataSourceID="dsAptBloco" DataTextField="BLOCO" DataValueField="IDLOTE" />
            </ContentTemplate></asp:UpdatePanel>
            Lote (fio): <asp:TextBox ID="lotepa" runat="server" Width="80" /><asp:Button ID="Button2" runat="server" Text="fio" Enabled="false" />
            Chapas: <asp:TextBox ID="qtdund" runat="server" Width="50" /><asp:Button ID="Button8" runat="server" Text="un" Enabled="false" />
            Comprimento: <asp:TextBox ID="comprimento" runat="server" Width="60" /><asp:Button ID="Button9" runat="server" Text="m" Enabled="false" />
            Altura: <asp:TextBox ID="altura" runat="server" Width="60" /><asp:Button ID="Button10" runat="server" Text="m" Enabled="false" />
            <asp:UpdatePanel ID="updatepanel4" runat="server" UpdateMode="Conditional" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="Button1" runat="server" Text="Adicionar" OnClick="inserebloco" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="updatepanel10" runat="server" UpdateMode="Conditional" OnDataBinding="updatepanel10_DataBinding"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
                <Columns>
                    <asp:BoundField DataField="NUMEROFIO" HeaderText="Lote (fio)" />
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="QTDUND" HeaderText="Chapas" />
                    <asp:BoundField DataField="COMPRIMENTO" HeaderText="Comprimento" />
                    <asp:BoundField DataField="ALTURA" HeaderText="Altura" />
                    <asp:BoundField DataField="QTDE" HeaderText="M2 da chapa" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremovebloco" runat="server" Text="Remover" CommandArgument='<%# Eval("IDPRD") %>' OnClick="removebloco" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
            <h4>Consumo</h4>
            <p>Produto: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsCombo" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" /></p>
        </ContentTemplate></asp:UpdatePanel>

        <p>Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" />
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

        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT K.IDPRD, K.NUMEROFIO, T.NOMEFANTASIA, K.QTDUND, K.COMPRIMENTO, K.ALTURA, K.QTDE FROM ZKITEMMP K(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRD AND T.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY K.NUMEROFIO">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptBloco" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT B.IDPRD IDLOTE, NOMEFANTASIA+' - '+Z.CODESTRUTURA BLOCO FROM KESTRUTURA Z(NOLOCK), TPRD B(NOLOCK) WHERE STATUSESTR=1 AND Z.IDPRODUTO=B.IDPRD AND B.CODCOLIGADA=Z.CODCOLIGADA AND Z.CODCOLIGADA=@CODCOLIGADA ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT T.IDPRD, T.NOMEFANTASIA FROM KCOMPONENTE K(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRODUTO AND T.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODESTRUTURA IN (SELECT CODESTRUTURA FROM ZKITEMMP(NOLOCK) WHERE CODORDEM=@CODORDEM AND CODCOLIGADA=K.CODCOLIGADA) AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY T.NOMEFANTASIA">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsConsumo_Selecting"
            SelectCommand="SELECT M.IDATVORDEMMATERIAPRIMA, T.CODIGOPRD, T.NOMEFANTASIA, M.QUANTIDADE, M.EFETIVADO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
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
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV FROM TMOV(NOLOCK) WHERE CODCOLIGADA=@coligada AND IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@ordem)">
            <SelectParameters><asp:Parameter Name="coligada" /><asp:Parameter Name="ordem" /></SelectParameters>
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
        function salvar() { $('#tipo').val(ordem == '-1' ? 'insert' : 'update'); }
        $(function () {
            if (ordem == '-1') { $('#numordem').text(novaordem); $('#codordem').val(novaordem); $('#dscstatus').text('Nova'); return; }
            $('#numordem').text(ordem); $('#codordem').val(ordem);
            $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'KORDEM', campos: 'DTHRINICIALEFET, DTHRFINALEFET, DTHRFINALORIGINAL, DSCORDEM, TERCEIRIZADO, STATUS',
                key: JSON.stringify({ CODORDEM: ordem, CODCOLIGADA: '@CODCOLIGADA' }) }, function (r) {
                if (!r.length) return;
                $('#dthrinicialefet').val(dh(r[0].DTHRINICIALEFET)); $('#dthrfinalefet').val(dh(r[0].DTHRFINALEFET));
                $('#dthrfinaloriginal').val(dh(r[0].DTHRFINALORIGINAL).substr(0, 10)); $('#dscordem').val(r[0].DSCORDEM);
                $('#terceirizado').val(r[0].TERCEIRIZADO); $('#status').val(r[0].STATUS); $('#dscstatus').text(situacao[r[0].STATUS]);
            });
        });
    </script>
</asp:Content>

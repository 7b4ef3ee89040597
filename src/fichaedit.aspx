<%@ Page Title="Ficha técnica" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="fichaedit.aspx.cs" Inherits="Zaltator.fichaedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <h3>Ficha técnica <%: Request.QueryString["id"] %></h3>
        <div id="editform" data-tabela="KESTRUTURA" data-chave="CODESTRUTURA" data-coligada="1" data-lista="listaeng.aspx">
            <p>Código: <input type="text" id="CODESTRUTURA" class="campo" maxlength="30" />
                Descrição: <input type="text" id="DSCESTRUTURA" class="campo" maxlength="100" size="50" /></p>
            <p>Produto: <input type="number" id="IDPRODUTO" class="campo" /> <a href="#" onclick="window.open('listprod.aspx', '_blank', 'width=800,height=600'); return false;">...</a>
                Finalidade: <select id="FINALIDADE" class="campo"><option value="1">Serragem</option><option value="2">Beneficiamento</option><option value="3">Recortados</option></select>
                Situação: <select id="STATUSESTR" class="campo"><option value="1">Ativa</option><option value="0">Inativa</option></select></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <a href="listaeng.aspx">Voltar</a>
        </div>
        <p>Dureza: <input type="text" id="dureza" maxlength="20" /> <input type="button" value="Gravar dureza" onclick="gravadureza()" /></p>
        <h4>Componentes</h4>
        <p><input type="button" value="Novo componente" onclick="abre('kcompedit.aspx?id=-1&ficha=' + encodeURIComponent(idreg))" /></p>
        <asp:UpdatePanel ID="panelgrid" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsMp" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                <Columns>
                    <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                    <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                    <asp:BoundField DataField="QTDUSADA" HeaderText="Quantidade" />
                    <asp:BoundField DataField="CODATIVIDADE" HeaderText="Processo" />
                    <asp:TemplateField><ItemTemplate>
                        <a href="#" onclick="abre('kcompedit.aspx?id=<%# Eval("IDAUTOINC") %>&ficha=' + encodeURIComponent(idreg)); return false;">Editar</a>
                        <a href="#" onclick="abre('prodsub.aspx?ficha=' + encodeURIComponent(idreg) + '&id=<%# Eval("IDPRODUTO") %>&idauto=<%# Eval("IDAUTOINC") %>&atv=<%# Eval("CODATIVIDADE") %>&qtd=<%# Eval("QTD") %>'); return false;">Substitutos</a>
                        <asp:Button ID="btnremove" runat="server" Text="Excluir" CommandArgument='<%# Eval("IDAUTOINC") %>' OnClick="removecomponente" OnClientClick="return confirm('Excluir o componente ?');" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <h4>Processos</h4>
        <div id="dialog_processo" runat="server">
            <asp:DropDownList ID="atvprocesso" runat="server" DataSourceID="dsCombo" DataTextField="DSCATIVIDADE" DataValueField="CODATIVIDADE" />
            <input type="button" value="Adicionar processo" onclick="addprocesso()" />
        </div>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView3" runat="server" DataSourceID="dsAtv" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                <Columns>
                    <asp:BoundField DataField="CODATIVIDADE" HeaderText="Código" />
                    <asp:BoundField DataField="DSCATIVIDADE" HeaderText="Processo" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btnremove" runat="server" Text="Excluir" CommandArgument='<%# Eval("CODATIVIDADE") %>' OnClick="removeprocesso" OnClientClick="return confirm('Excluir o processo ?');" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <h4>Alterações</h4>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsLog" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="DATAHORA" HeaderText="Data" />
                <asp:BoundField DataField="USUARIO" HeaderText="Usuário" />
                <asp:BoundField DataField="CAMPO" HeaderText="Campo" />
                <asp:BoundField DataField="VALORANTERIOR" HeaderText="Valor anterior" />
                <asp:BoundField DataField="VALORATUAL" HeaderText="Valor atual" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsMp" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMp_Selecting"
            SelectCommand="SELECT C.IDAUTOINC, C.IDPRODUTO, T.CODIGOPRD, T.NOMEFANTASIA, C.QTDUSADA, C.QTDUSADA/10000 QTD, C.CODATIVIDADE FROM KCOMPONENTE C(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=C.IDPRODUTO AND T.CODCOLIGADA=C.CODCOLIGADA WHERE C.CODESTRUTURA=@CODESTRUTURA AND C.CODCOLIGADA=@CODCOLIGADA ORDER BY C.IDAUTOINC">
            <SelectParameters><asp:Parameter Name="CODESTRUTURA" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAtv" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT E.CODATIVIDADE, A.DSCATIVIDADE FROM KATVESTRUTURA E(NOLOCK) LEFT JOIN KATIVIDADE A(NOLOCK) ON A.CODATIVIDADE=E.CODATIVIDADE AND A.CODCOLIGADA=E.CODCOLIGADA WHERE E.CODESTRUTURA=@CODESTRUTURA AND E.CODCOLIGADA=@CODCOLIGADA ORDER BY E.CODATIVIDADE">
            <SelectParameters><asp:QueryStringParameter Name="CODESTRUTURA" QueryStringField="id" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsLog" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DATAHORA, USUARIO, CAMPO, VALORANTERIOR, VALORATUAL FROM ZLOGFICHATEC(NOLOCK) WHERE CODESTRUTURA=@CODESTRUTURA AND CODCOLIGADA=@CODCOLIGADA ORDER BY DATAHORA DESC">
            <SelectParameters><asp:QueryStringParameter Name="CODESTRUTURA" QueryStringField="id" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODATIVIDADE, DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND ATIVO=1 ORDER BY DSCATIVIDADE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script src="editform.js"></script>
    <script>
        function abre(url) { window.open(url, '_blank', 'width=900,height=600'); }
        function gravadureza() {
            PageMethods.OnSubmit(idreg, $('#dureza').val(), function (r) { if (r == 'true') toastr.success('Dureza gravada !'); else toastr.warning(r); });
        }
        function addprocesso() {
            var atv = $('#atvprocesso').val();
            $.get('singledit.aspx', { get: 'queryexec', token: 'YOUR_ACCESS_TOKEN', sql: 'addprocesso', codestrutura: idreg, codatividade: atv }, function (r) {
                if (r == '"retorno:ok"') location.reload(); else toastr.warning(r);
            }, 'text');
        }
        $(function () {
            if (idreg == '-1') $('#dureza, #atvprocesso, #frmEdit input[type=button]').not('[value=Gravar]').prop('disabled', true);
            else $.getJSON('singledit.aspx', { get: 'getedit', tabela: 'KESTRUTURA', campos: 'DUREZA', key: JSON.stringify($.extend(chave(idreg), { CODCOLIGADA: '@CODCOLIGADA' })) }, function (r) { if (r.length) $('#dureza').val(r[0].DUREZA); });
            if (localStorage.getItem('kestrutura.componente.in')) { localStorage.removeItem('kestrutura.componente.in'); toastr.success('Componente gravado !'); }
        });
    </script>
</asp:Content>

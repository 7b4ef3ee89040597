<%@ Page Title="Baixa de chapas" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="baixares.aspx.cs" Inherits="Zaltator.baixares" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Baixa e alteração de chapas</h3>
        <p>Bloco: <asp:TextBox ID="tbBloco" runat="server" Width="80" /> <asp:Button ID="btnbusca" runat="server" Text="Buscar" /></p>
        <p>Data: <input type="date" id="datamov" /> <input type="button" value="Baixar chapas" onclick="baixa();" /></p>
        <p>Qualidade: <asp:DropDownList ID="codclassificacao" runat="server" DataSourceID="dsQualidade" DataTextField="DESCRICAO" DataValueField="CODCLASSIFICACAO" AppendDataBoundItems="true"><asp:ListItem Text="" Value="" /></asp:DropDownList>
            Localização: <asp:DropDownList ID="codlocalizacao" runat="server" DataSourceID="dsLocal" DataTextField="DESCRICAO" DataValueField="CODLOCALIZACAO" AppendDataBoundItems="true"><asp:ListItem Text="" Value="" /></asp:DropDownList>
            <input type="button" value="Alterar chapas" onclick="altera();" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" EnableViewState="false" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate>
                    <input type="checkbox" class="sel" /> <%# Eval("RGLOTE") %>
                    <input type="hidden" class="idlote" value='<%# Eval("IDLOTE") %>' /><input type="hidden" class="idprd" value='<%# Eval("IDPRD") %>' />
                    <input type="hidden" class="m2" value='<%# Eval("QUANTIDADELIQUIDA") %>' />
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                <asp:BoundField DataField="CODLOCALIZACAO" HeaderText="Localização" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="STATUSCHAPA" HeaderText="Status" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT Z.IDLOTE, Z.IDPRD, Z.RGLOTE, Z.DESCRICAOLOTE, Z.CODLOCALIZACAO, Z.QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=Z.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) WHERE IDSTATUS=T.IDSTATUS) STATUSCHAPA FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=Z.IDLOTE AND T.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODCOLIGADA=@CODCOLIGADA AND Z.NUMBLORIGEM=@BLOCO AND Z.DESCRICAOLOTE LIKE 'CHAPA%' AND Z.IDLOTE IN (SELECT IDLOTE FROM TLOTEPRDLOC(NOLOCK) WHERE CODCOLIGADA=Z.CODCOLIGADA AND SALDOFISICO2>0) ORDER BY Z.RGLOTE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:ControlParameter Name="BLOCO" ControlID="tbBloco" PropertyName="Text" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsQualidade" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODCLASSIFICACAO, DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) ORDER BY DESCRICAO" />
        <asp:SqlDataSource ID="dsLocal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script src="benef.js"></script>
    <script>
        var usuario = '<%= HttpUtility.JavaScriptStringEncode(Convert.ToString(Session["user"])) %>';
        function feito(r, ok) {
            if (r == 'true' || r.charAt(0) == ';') { toastr.success(ok); setTimeout(function () { $('#btnbusca').click(); }, 1500); } else toastr.warning(r);
        }
        // movimento de saída das chapas marcadas (webservices baixachapamov)
        function baixa() {
            var itens = '', seq = 1;
            marcadas().each(function () {
                var m2 = $(this).find('.m2').val().replace(',', '.');
                itens += '<TITMMOV><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><CODFILIAL>@CODFILIAL</CODFILIAL><IDMOV>-1</IDMOV><NSEQITMMOV>' + seq + '</NSEQITMMOV><NUMEROSEQUENCIAL>' + seq + '</NUMEROSEQUENCIAL><IDPRD>'
                    + $(this).find('.idprd').val() + '</IDPRD><QUANTIDADE>' + m2 + '</QUANTIDADE></TITMMOV><TITMLOTEPRD><CODCOLIGADA>@CODCOLIGADA</CODCOLIGADA><IDMOV>-1</IDMOV><NSEQITMMOV>' + seq
                    + '</NSEQITMMOV><IDLOTE>' + $(this).find('.idlote').val() + '</IDLOTE><QUANTIDADE2>' + m2 + '</QUANTIDADE2></TITMLOTEPRD>';
                seq++;
            });
            if (seq == 1) { toastr.warning('Selecione as chapas !'); return; }
            $.post('webservices.asmx/baixachapamov', { datamov: $('#datamov').val(), itens: itens, lotes: lotes().join(','), usuario: usuario }, function (x) {
                var r = $(x).find('string').text(); feito(r, 'Chapas baixadas no movimento ' + r.substr(1) + ' !');
            });
        }
        // qualidade e localização das chapas marcadas (webservices ChangeMultiChapas)
        function altera() {
            var campos = {};
            if ($('#codclassificacao').val()) campos.CODCLASSIFICACAO = $('#codclassificacao').val();
            if ($('#codlocalizacao').val()) campos.CODLOCALIZACAO = $('#codlocalizacao').val();
            if (!lotes().length || $.isEmptyObject(campos)) { toastr.warning('Selecione as chapas e o que alterar !'); return; }
            $.post('webservices.asmx/ChangeMultiChapas', { lotes: lotes().join(','), camposzlote: JSON.stringify(campos), campostlote: '', camposcompl: '' }, function (x) {
                feito($(x).find('string').text(), 'Chapas alteradas !');
            });
        }
    </script>
</asp:Content>

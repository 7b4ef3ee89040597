<%@ Page Title="Caixa de recortados" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cvtredit.aspx.cs" Inherits="Zaltator.cvtredit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Caixa <input type="text" name="numbox" id="numbox" value="<%: Request.QueryString["id"] %>" /></h3>
        <p>Peso bruto: <input id="pesobruto" value="0" size="8" /> Peso líquido: <input id="pesoliquido" value="0" size="8" />
            Classificação: <asp:DropDownList ID="codclassificacao" runat="server" DataSourceID="dsClassificacao" DataTextField="DESCRICAO" DataValueField="CODCLASSIFICACAO" />
            <input type="button" value="Salvar" onclick="salvar();" /></p>
        <p>Peças: <b id="totqtd"></b> M2: <b id="totm2"></b> Ft2: <b id="totft2"></b> Material: <b id="material"></b> Bloco: <b id="bloco"></b></p>

        <h4>Lotes</h4>
        <asp:UpdatePanel ID="UpdatePanel9" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:Button ID="btnlotes" runat="server" Text="Lotes disponíveis" OnClick="listalote" />
            <asp:DropDownList ID="dpLotes" runat="server" DataSourceID="dsLotesDisponiveis" DataTextField="NUMLOTE" DataValueField="IDLOTE"
                AutoPostBack="true" OnSelectedIndexChanged="dpLotes_SelectedIndexChanged" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <p>Área da peça: <asp:Label ID="arealote" runat="server" /><asp:HiddenField ID="arealote2" runat="server" />
                Peças: <asp:TextBox ID="qtdund" runat="server" Width="60" onkeyup="$('#m2_lote').val((this.value * $('#arealote2').val()).toFixed(3));" />
                M2: <asp:TextBox ID="m2_lote" runat="server" Width="80" />
                <asp:Button ID="btninserepa" runat="server" Text="Adicionar" OnClick="inserepa" /></p>
        </ContentTemplate></asp:UpdatePanel>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsItens" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Peças" />
                <asp:BoundField DataField="M2" HeaderText="M2" />
                <asp:TemplateField><ItemTemplate>
                    <input type="button" value="Editar" onclick="$('#TextBox1').val('<%# Eval("QUANTIDADE") %>'); $('#TextBox2').val('<%# Eval("M2") %>'); $('#TextBox3').val('<%# Eval("IDLOTE") %>');" />
                    <input type="button" value="Remover" onclick="remove('<%# Eval("IDLOTE") %>');" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <p>Lote: <asp:TextBox ID="TextBox3" runat="server" Width="80" /> Peças: <asp:TextBox ID="TextBox1" runat="server" Width="60" />
            M2: <asp:TextBox ID="TextBox2" runat="server" Width="80" /> <asp:Button ID="btnsalvalote" runat="server" Text="Gravar" OnClick="salvalote" /></p>

        <asp:SqlDataSource ID="dsLotesDisponiveis" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT 0 IDLOTE, '  Selecione o Lote' NUMLOTE">
            <SelectParameters><asp:Parameter Name="codcoligada" /><asp:Parameter Name="numbox" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsItens" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.IDLOTE, Z.RGLOTE, Z.DESCRICAOLOTE, A.QUANTIDADE, A.M2 FROM ZLOTEPRDAUX A(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=A.IDLOTE AND Z.CODCOLIGADA=A.CODCOLIGADA WHERE A.NUMBOX=@numbox AND A.CODCOLIGADA=@codcoligada ORDER BY Z.RGLOTE">
            <SelectParameters><asp:QueryStringParameter Name="numbox" QueryStringField="id" /><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsClassificacao" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCLASSIFICACAO, DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) ORDER BY DESCRICAO" />
    </form>
    <script>
        var caixa = new URLSearchParams(location.search).get('id') || '';
        function salvar() {
            var box = $('#numbox').val(), n = function (id) { return (parseFloat($('#' + id).val().replace(',', '.')) || 0).toString(); };
            var xml = '<NewDataSet><ZCAVALETE><CODCAVALETE>' + $('<i>').text(box).html() + '</CODCAVALETE><PESOBRUTO>' + n('pesobruto') + '</PESOBRUTO><PESOLIQUIDO>' + n('pesoliquido') +
                '</PESOLIQUIDO><CODCLASSIFICACAO>' + $('#codclassificacao').val() + '</CODCLASSIFICACAO></ZCAVALETE><ZLOTEPRDCOMPL><IDLOTE>0</IDLOTE></ZLOTEPRDCOMPL></NewDataSet>';
            $.post('webservices.asmx/SaveRecord', { dataserver: 'TirasDataServer', xmldata: xml, context: geraluser + ';NEW=' + (caixa == '') }, function (x) {
                var r = $(x).find('string').text();
                if (r != 'true') toastr.warning(r);
                else if (caixa == '') location.href = 'cvtredit.aspx?id=' + encodeURIComponent(box);
                else { toastr.success('Caixa gravada !'); carrega(); }
            });
        }
        function remove(idlote) {
            $.getJSON('singledit.aspx', { get: 'desvinculalotetiras', idlote: idlote, numbox: caixa }, function () { location.reload(); });
        }
        function carrega() {
            if (caixa == '') return;
            $('#numbox').attr('readonly', 'true');
            $.getJSON('singledit.aspx', { get: 'TirasDataServer', filter: caixa }, function (r) {
                if (!r.length) return;
                $('#pesobruto').val(r[0].PESOBRUTO); $('#pesoliquido').val(r[0].PESOLIQUIDO); $('#codclassificacao').val(r[0].CODCLASSIFICACAO);
                $('#totqtd').text(r[0].QUANTIDADE); $('#totm2').text(r[0].M2); $('#totft2').text(r[0].FT2); $('#material').text(r[0].MATERIALCHAPA); $('#bloco').text(r[0].BLOCK);
            });
        }
        $(carrega);
    </script>
</asp:Content>

<%@ Page Title="Geração de tiras" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="stripgenerate.aspx.cs" Inherits="Zaltator.stripgenerate" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><%: Title %></h3>
        <p>Produto: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsBlocos" DataTextField="NOMEFANTASIA" DataValueField="IDPRD"
                AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged">
                <asp:ListItem Text="Selecione" Value="" />
            </asp:DropDownList>
            Lote: <asp:TextBox ID="Lote" runat="server" Width="80" />
            Entrada: <asp:TextBox ID="dataentrada" runat="server" TextMode="Date" /></p>
        <p>Classificação: <asp:DropDownList ID="codclassificacao" runat="server" DataSourceID="dsClassificacao" DataTextField="DESCRICAO" DataValueField="CODCLASSIFICACAO" />
            Localização: <asp:DropDownList ID="dpLocal" runat="server" DataSourceID="dsLocal" DataTextField="DESCRICAO" DataValueField="CODLOCALIZACAO" />
            <asp:Button ID="btngera" runat="server" Text="Gerar tiras" OnClick="gerachapas" /></p>
        <p>Comprimento: <asp:TextBox ID="compmulti" runat="server" Width="60" /> Largura: <asp:TextBox ID="altmulti" runat="server" Width="60" />
            <input type="button" value="Aplicar a todas" onclick="aplica();" /> <input type="button" value="Gravar todas" onclick="$('#GridView1 tbody tr').each(function () { grava(this); });" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsMovEstoque" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Tira"><ItemTemplate>
                    <input type="hidden" class="idlote" value='<%# Eval("IDLOTE") %>' /><span class="rg"><%# Eval("RGLOTE") %></span>
                </ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Comp. bruto"><ItemTemplate><input class="compb" size="6" value='<%# Eval("COMPRIMENTOBRUTO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Larg. bruta"><ItemTemplate><input class="altb" size="6" value='<%# Eval("ALTURABRUTA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="QUANTIDADEBRUTA" HeaderText="M2 bruto" />
                <asp:TemplateField HeaderText="Comp. líquido"><ItemTemplate><input class="compl" size="6" value='<%# Eval("COMPRIMENTOLIQUIDO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Larg. líquida"><ItemTemplate><input class="altl" size="6" value='<%# Eval("ALTURALIQUIDA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2 líquido" />
                <asp:TemplateField><ItemTemplate><input type="button" value="Gravar" onclick="grava($(this).closest('tr'));" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT DISTINCT Z.IDPRD, T.NOMEFANTASIA FROM ZKITEMPA Z(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=Z.IDPRD AND T.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODORDEM=@CODORDEM AND Z.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsLocal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsLocal_Selecting"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsClassificacao" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODCLASSIFICACAO, DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) ORDER BY DESCRICAO" />
        <asp:SqlDataSource ID="dsMovEstoque" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMovEstoque_Selecting"
            SelectCommand="SELECT IDLOTE, RGLOTE, COMPRIMENTOBRUTO, ALTURABRUTA, QUANTIDADEBRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=@CODORDEM AND CAST(IDPRD AS VARCHAR)=@IDPRD AND CODCOLIGADA=@CODCOLIGADA ORDER BY RGLOTE">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:Parameter Name="IDPRD" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        function n(tr, c) { return parseFloat($(tr).find('.' + c).val().replace(',', '.')) || 0; }
        function aplica() {
            if ($('#compmulti').val()) $('.compb, .compl').val($('#compmulti').val());
            if ($('#altmulti').val()) $('.altb, .altl').val($('#altmulti').val());
        }
        function grava(tr) {
            $.post('webservices.asmx/updatetiras', {
                idlote: $(tr).find('.idlote').val(), rglote: $(tr).find('.rg').text(), sequencial: '',
                compb: n(tr, 'compb'), altb: n(tr, 'altb'), m2b: (n(tr, 'compb') * n(tr, 'altb')).toFixed(3),
                compl: n(tr, 'compl'), altl: n(tr, 'altl'), m2l: (n(tr, 'compl') * n(tr, 'altl')).toFixed(3)
            }, function (x) {
                var r = $(x).find('string').text();
                if (r == 'true') toastr.success('Tira ' + $(tr).find('.rg').text() + ' gravada !'); else toastr.warning(r);
            });
        }
    </script>
</asp:Content>

<%@ Page Title="Chapas brutas" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="cbgenerate.aspx.cs" Inherits="Zaltator.cbgenerate" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><%: Title %></h3>
        <p>Bloco: <asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsBlocos" DataTextField="BLOCO" DataValueField="IDLOTE"
                AutoPostBack="true" AppendDataBoundItems="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged">
                <asp:ListItem Text="Selecione" Value="" />
            </asp:DropDownList>
            Entrada: <asp:TextBox ID="dataentrada" runat="server" TextMode="Date" />
            Localização: <asp:DropDownList ID="dpLocal" runat="server" DataSourceID="dsLocal" DataTextField="DESCRICAO" DataValueField="CODLOCALIZACAO" />
            <asp:Button ID="btngera" runat="server" Text="Gerar chapas" OnClick="gerachapas" /></p>
        <p>Comprimento: <asp:TextBox ID="compmulti" runat="server" Width="60" /> Altura: <asp:TextBox ID="altmulti" runat="server" Width="60" />
            <input type="button" value="Aplicar a todas" onclick="aplica();" /> <input type="button" value="Gravar todas" onclick="$('#GridView1 tbody tr').each(function () { grava(this); });" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsMovEstoque" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate>
                    <input type="hidden" class="idlote" value='<%# Eval("IDLOTE") %>' /><span class="rg"><%# Eval("RGLOTE") %></span>
                </ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Seq."><ItemTemplate><input class="seq" size="3" value='<%# Eval("IDAPONTAPRODUCAO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Comp. bruto"><ItemTemplate><input class="compb" size="6" value='<%# Eval("COMPRIMENTOBRUTO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Alt. bruta"><ItemTemplate><input class="altb" size="6" value='<%# Eval("ALTURABRUTA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="QUANTIDADEBRUTA" HeaderText="M2 bruto" />
                <asp:TemplateField HeaderText="Comp. líquido"><ItemTemplate><input class="compl" size="6" value='<%# Eval("COMPRIMENTOLIQUIDO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Alt. líquida"><ItemTemplate><input class="altl" size="6" value='<%# Eval("ALTURALIQUIDA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2 líquido" />
                <asp:TemplateField><ItemTemplate><input type="button" value="Gravar" onclick="grava($(this).closest('tr'));" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT K.IDLOTE, Z.RGLOTE+' - '+Z.DESCRICAOLOTE BLOCO FROM ZKITEMMP K(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=K.IDLOTE AND Z.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY Z.RGLOTE">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsLocal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsLocal_Selecting"
            SelectCommand="SELECT CODLOCALIZACAO, DESCRICAO FROM ZLOCALIZACAO(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DESCRICAO">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMovEstoque" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMovEstoque_Selecting"
            SelectCommand="SELECT IDLOTE, RGLOTE, IDAPONTAPRODUCAO, COMPRIMENTOBRUTO, ALTURABRUTA, QUANTIDADEBRUTA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODORDEM=@CODORDEM AND CAST(IDLOTEORIGEM AS VARCHAR)=@IDLOTEORIGEM AND CODCOLIGADA=@CODCOLIGADA ORDER BY RGLOTE">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:Parameter Name="IDLOTEORIGEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        function n(tr, c) { return parseFloat($(tr).find('.' + c).val().replace(',', '.')) || 0; }
        function aplica() {
            if ($('#compmulti').val()) $('.compb, .compl').val($('#compmulti').val());
            if ($('#altmulti').val()) $('.altb, .altl').val($('#altmulti').val());
        }
        function grava(tr) {
            $.post('webservices.asmx/updatecb', {
                idlote: $(tr).find('.idlote').val(), rglote: $(tr).find('.rg').text(), sequencial: $(tr).find('.seq').val(),
                compb: n(tr, 'compb'), altb: n(tr, 'altb'), m2b: (n(tr, 'compb') * n(tr, 'altb')).toFixed(3),
                compl: n(tr, 'compl'), altl: n(tr, 'altl'), m2l: (n(tr, 'compl') * n(tr, 'altl')).toFixed(3)
            }, function (x) {
                var r = $(x).find('string').text();
                if (r == 'true') toastr.success('Chapa ' + $(tr).find('.rg').text() + ' gravada !'); else toastr.warning(r);
            });
        }
    </script>
</asp:Content>

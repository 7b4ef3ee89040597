<%@ Page Title="Tabela de custo" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="tablecostedit.aspx.cs" Inherits="Zaltator.tablecostedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Tabela de custo <%: Request.QueryString["id"] %></h3>
        <asp:GridView ID="tablemov" runat="server" DataSourceID="dsMov" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="ITEM" HeaderText="Item" ItemStyle-CssClass="item" />
                <asp:TemplateField HeaderText="Descrição"><ItemTemplate><input class="descricao" size="30" value='<%# HttpUtility.HtmlEncode(Eval("DESCRICAO")) %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Sentença"><ItemTemplate><input class="sentenca" size="60" value='<%# HttpUtility.HtmlEncode(Eval("SENTENCA")) %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Valor"><ItemTemplate><input class="valor" size="10" value='<%# HttpUtility.HtmlEncode(Eval("VALOR")) %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField><ItemTemplate>
                    <input type="button" value="Gravar" onclick="grava('update', $(this).closest('tr'));" />
                    <input type="button" value="Excluir" onclick="grava('delete', $(this).closest('tr'));" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <table id="novoitem"><tr>
            <td>Novo item:</td>
            <td><input class="descricao" size="30" placeholder="Descrição" /></td>
            <td><input class="sentenca" size="60" placeholder="Sentença" /></td>
            <td><input class="valor" size="10" placeholder="Valor" /></td>
            <td><input type="button" value="Adicionar" onclick="grava('insert', $('#novoitem tr'));" /></td>
        </tr></table>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT ITEM, DESCRICAO, SENTENCA, VALOR FROM ZZALTATOR101B(NOLOCK) WHERE CODIGOTABELA=@id ORDER BY ITEM">
            <SelectParameters><asp:QueryStringParameter Name="id" QueryStringField="id" DefaultValue="" ConvertEmptyStringToNull="false" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        function grava(tipo, tr) {
            var item = tipo == 'insert' ? Math.max.apply(null, [0].concat($('#tablemov .item').map(function () { return parseInt($(this).text()) || 0; }).get())) + 1 : parseInt($(tr).find('.item').text());
            var d = $(tr).find('.descricao').val(), s = $(tr).find('.sentenca').val(), v = parseFloat($(tr).find('.valor').val().replace(',', '.')) || 0;
            var chave = JSON.stringify({ CODIGOTABELA: String(codigotabela), ITEM: item });
            $.post('webservices.asmx/postform', {
                fields: JSON.stringify(tipo == 'insert' ? { CODIGOTABELA: String(codigotabela), ITEM: item, DESCRICAO: d, SENTENCA: s, VALOR: v } : { DESCRICAO: d, SENTENCA: s, VALOR: v }),
                values: '', key: chave, table: 'ZZALTATOR101B', type: tipo, codcoligada: ''
            }, function (x) {
                var r = $(x).find('string').text();
                if (r == 'true') location.reload(); else toastr.warning(r);
            });
        }
    </script>
</asp:Content>

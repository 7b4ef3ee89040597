<%@ Page Title="Chapas livres" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listslabs.aspx.cs" Inherits="Zaltator.listslabs" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <p>Bloco: <input type="text" name="input_bloco" id="input_bloco" value="<%: Request.Form["input_bloco"] %>" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="Search" />
            <input type="button" value="Adicionar marcadas" onclick="adiciona();" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate>
                    <input type="checkbox" class="sel" data-idlote='<%# Eval("IDLOTE") %>' data-m2='<%# Eval("QUANTIDADELIQUIDA") %>' /> <span class="rg"><%# Eval("RGLOTE") %></span>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Espessura" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp." />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt." />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="CODCLASSIFICACAO" HeaderText="Qualidade" />
                <asp:BoundField DataField="CODLOCALIZACAO" HeaderText="Localização" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT TOP 100 Z.ESPESSURALIQUIDA, CODLOCALIZACAO, CODCLASSIFICACAO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, Z.IDLOTE, RGLOTE, REPLACE(DESCRICAOLOTE,'CHAPA','') DESCRICAOLOTE, QUANTIDADELIQUIDA, NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@codfilial AND T.CODLOC='01' AND (CODCAVALETE IS NULL OR LEN(CODCAVALETE)&lt;3) AND SALDOFISICO2&gt;0.2 WHERE Z.CODCOLIGADA=@codcoligada AND DESCRICAOLOTE LIKE 'chapa%' AND NUMBLORIGEM=@bloco UNION ALL SELECT TOP 100 Z.ESPESSURALIQUIDA, CODLOCALIZACAO, CODCLASSIFICACAO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, Z.IDLOTE, RGLOTE, REPLACE(DESCRICAOLOTE,'CHAPA','') DESCRICAOLOTE, QUANTIDADELIQUIDA, NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTETERCEIROS T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@codfilial AND T.CODLOC='01' AND (CODCAVALETE IS NULL OR LEN(CODCAVALETE)&lt;3) AND SALDO&gt;0.2 WHERE Z.CODCOLIGADA=@codcoligada AND DESCRICAOLOTE LIKE 'chapa%' AND NUMBLORIGEM=@bloco ORDER BY RGLOTE">
            <SelectParameters><asp:SessionParameter Name="codfilial" SessionField="codfilial" /><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /><asp:FormParameter Name="bloco" FormField="input_bloco" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>
        // devolve as chapas marcadas à tela que abriu a lista (cavaletes)
        function adiciona() {
            var chapas = $('.sel:checked').map(function () {
                return { IDLOTE: $(this).data('idlote'), RGLOTE: $(this).siblings('.rg').text(), DESCRICAOLOTE: $(this).closest('tr').children().eq(1).text(), QUANTIDADELIQUIDA: $(this).data('m2') };
            }).get();
            if (window.opener && window.opener.adicionachapas) { window.opener.adicionachapas(chapas); window.close(); }
        }
    </script>
</asp:Content>

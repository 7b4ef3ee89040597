<%@ Page Title="Ladrilhos e recortados" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="tiles.aspx.cs" Inherits="Zaltator.tiles" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Ladrilhos, tiras e recortados" /></h3>
        <p>Lote (início do RG): <input type="text" name="input_num_bloco" id="input_num_bloco" /> Material: <input type="text" name="input_material" id="input_material" />
            <asp:Button ID="Button2" runat="server" Text="Buscar" OnClick="Button2_Click" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsSlabsMI" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comprimento" />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Largura" />
                <asp:BoundField DataField="ESPESSURABRUTA" HeaderText="Espessura (cm)" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                <asp:BoundField DataField="STATUSCHAPA" HeaderText="Situação" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsSlabsMI" runat="server"
            SelectCommand="SELECT TOP 100 Z.IDLOTE, RGLOTE, DESCRICAOLOTE, NUMBLORIGEM, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ESPESSURABRUTA*100 ESPESSURABRUTA, QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=Z.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD A(NOLOCK) WHERE A.IDSTATUS=B.IDSTATUS) STATUSCHAPA FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRD B(NOLOCK) ON Z.IDLOTE=B.IDLOTE AND B.CODCOLIGADA=Z.CODCOLIGADA WHERE Z.CODCOLIGADA=@coligada AND RTRIM(LTRIM(CODCAVALETE)) IS NULL AND DESCRICAOLOTE NOT LIKE 'CHAPA%' AND DESCRICAOLOTE NOT LIKE 'BLOCO%' AND RGLOTE LIKE @filtro ORDER BY DESCRICAOLOTE, RGLOTE">
            <SelectParameters><asp:SessionParameter Name="coligada" SessionField="codcoligada" /><asp:Parameter Name="filtro" DefaultValue="%" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, scrollY: 400, paginate: false });</script>
</asp:Content>

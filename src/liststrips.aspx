<%@ Page Title="Tiras livres" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="liststrips.aspx.cs" Inherits="Zaltator.liststrips" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <p>Bloco: <input type="text" name="input_bloco" id="input_bloco" value="<%: Request.Form["input_bloco"] %>" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="Search" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="RGLOTE" HeaderText="Tira" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comprimento" />
                <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Largura" />
                <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Espessura" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
                <asp:BoundField DataField="CODCLASSIFICACAO" HeaderText="Classificação" />
                <asp:BoundField DataField="CODLOCALIZACAO" HeaderText="Localização" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT TOP 100 Z.ESPESSURALIQUIDA, CODLOCALIZACAO, CODCLASSIFICACAO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, Z.IDLOTE, RGLOTE, DESCRICAOLOTE, QUANTIDADELIQUIDA, NUMBLORIGEM FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@codfilial AND T.CODLOC='01' AND (CODCAVALETE IS NULL OR LEN(CODCAVALETE)<3) AND SALDOFISICO2 > 0.2 WHERE Z.CODCOLIGADA=@codcoligada AND DESCRICAOLOTE LIKE 'TIRA%' AND NUMBLORIGEM=@bloco ORDER BY RGLOTE">
            <SelectParameters><asp:SessionParameter Name="codfilial" SessionField="codfilial" /><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /><asp:FormParameter Name="bloco" FormField="input_bloco" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>

<%@ Page Title="Lotes" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="droplotes.aspx.cs" Inherits="Zaltator.droplotes" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Lotes</h3>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsLotes" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Descrição" />
                <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="Quantidade" />
                <asp:BoundField DataField="STATUSLOTE" HeaderText="Status" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsLotes" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.RGLOTE, A.DESCRICAOLOTE, A.NUMBLORIGEM, A.QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) WHERE IDSTATUS=T.IDSTATUS) STATUSLOTE FROM ZLOTEPRDCOMPL A(NOLOCK) JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=A.IDLOTE AND T.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODCOLIGADA = @codcoligada ORDER BY A.RGLOTE">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>

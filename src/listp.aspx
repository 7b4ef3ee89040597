<%@ Page Title="Blocos" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listp.aspx.cs" Inherits="Zaltator.listcustomers" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="IDLOTE" HeaderText="Id" />
                <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3 líq." />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDLOTE, NUMBLORIGEM, REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, QUANTIDADELIQUIDA FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND DESCRICAOLOTE LIKE 'BLOCO%' ORDER BY DESCRICAOLOTE, NUMBLORIGEM">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>

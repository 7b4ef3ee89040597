<%@ Page Title="Lotes do movimento" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="listlotesmov.aspx.cs" Inherits="Zaltator.listlotesmov" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsChapas" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="IDLOTE" HeaderText="Id" />
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Descrição" />
                <asp:BoundField DataField="QUANTIDADE2" HeaderText="Quantidade" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsChapas" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT I.IDLOTE, Z.RGLOTE, Z.DESCRICAOLOTE, I.QUANTIDADE2 FROM TITMLOTEPRD I(NOLOCK) LEFT JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=I.IDLOTE AND Z.CODCOLIGADA=I.CODCOLIGADA WHERE I.CODCOLIGADA=@CODCOLIGADA AND I.IDMOV=@IDMOV ORDER BY Z.RGLOTE">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:QueryStringParameter Name="IDMOV" QueryStringField="idmov" DefaultValue="0" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>

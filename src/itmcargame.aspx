<%@ Page Title="Itens do carregamento" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="itmcargame.aspx.cs" Inherits="Zaltator.itmcargame" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <h4>Itens do carregamento</h4>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsItens" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:BoundField DataField="NSEQITMMOV" HeaderText="Item" />
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="RGLOTE" HeaderText="Lote" />
                <asp:BoundField DataField="CODUNDCONTROLE" HeaderText="Un." />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                <asp:BoundField DataField="PRECOUNITARIO" HeaderText="Preço" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsItens" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsItens_Selecting"
            SelectCommand="SELECT I.NSEQITMMOV, P.CODIGOPRD, P.NOMEFANTASIA, Z.RGLOTE, P.CODUNDCONTROLE, COALESCE(L.QUANTIDADE2, I.QUANTIDADE) QUANTIDADE, I.PRECOUNITARIO FROM TITMMOV I(NOLOCK) JOIN TPRD P(NOLOCK) ON P.IDPRD=I.IDPRD AND P.CODCOLIGADA=I.CODCOLIGADA LEFT JOIN TITMLOTEPRD L(NOLOCK) ON L.IDMOV=I.IDMOV AND L.NSEQITMMOV=I.NSEQITMMOV AND L.CODCOLIGADA=I.CODCOLIGADA LEFT JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=L.IDLOTE AND Z.CODCOLIGADA=L.CODCOLIGADA WHERE I.IDMOV = @idmov AND I.CODCOLIGADA = @codcoligada ORDER BY I.NSEQITMMOV">
            <SelectParameters>
                <asp:Parameter Name="idmov" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>

<%@ Page Title="Movimentos do bloco" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="lismovblock.aspx.cs" Inherits="Zaltator.lismovblock" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <h4>Movimentos do bloco</h4>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:HyperLinkField DataTextField="IDMOV" DataNavigateUrlFields="IDMOV" DataNavigateUrlFormatString="listlotesmov.aspx?idmov={0}" HeaderText="Id mov." />
                <asp:BoundField DataField="NUMEROMOV" HeaderText="Número" />
                <asp:BoundField DataField="CODTMV" HeaderText="Tipo" />
                <asp:BoundField DataField="DATAEMISSAO" HeaderText="Emissão" DataFormatString="{0:dd/MM/yyyy HH:mm}" />
                <asp:BoundField DataField="STATUS" HeaderText="Status" />
                <asp:BoundField DataField="QUANTIDADE2" HeaderText="Quantidade" />
                <asp:BoundField DataField="USUARIOCRIACAO" HeaderText="Usuário" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsBlocos_Selecting"
            SelectCommand="SELECT M.IDMOV, M.NUMEROMOV, M.CODTMV, M.HORARIOEMISSAO DATAEMISSAO, M.STATUS, I.QUANTIDADE2, M.USUARIOCRIACAO FROM TITMLOTEPRD I(NOLOCK) JOIN TMOV M(NOLOCK) ON M.IDMOV=I.IDMOV AND M.CODCOLIGADA=I.CODCOLIGADA WHERE I.IDLOTE = @idlote AND I.CODCOLIGADA = @codcoligada ORDER BY M.IDMOV DESC">
            <SelectParameters>
                <asp:Parameter Name="idlote" />
                <asp:Parameter Name="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, paginate: false });</script>
</asp:Content>

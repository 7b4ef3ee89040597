<%@ Page Title="Caixas de recortados" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cvtr.aspx.cs" Inherits="Zaltator.cvtr" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Caixas de recortados</h3>
        <p>Caixa: <input type="text" name="input_pedido" id="input_pedido" /> Data de inclusão: <input type="date" name="input_data" id="input_data" />
            <asp:Button ID="btnbusca" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
            <asp:Button ID="btnlimpa" runat="server" Text="Limpar" OnClick="limpa" />
            <input type="button" value="Nova caixa" onclick="window.open('cvtredit.aspx', '_blank');" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Caixa"><ItemTemplate>
                    <a target="_blank" href='cvtredit.aspx?id=<%# HttpUtility.UrlEncode(Eval("CODIGO").ToString()) %>'><%# Eval("CODIGO") %></a>
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DATAINCLUSAO" HeaderText="Inclusão" />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Peças" />
                <asp:BoundField DataField="M2" HeaderText="M2" />
                <asp:BoundField DataField="PESOBRUTO" HeaderText="Peso bruto" />
                <asp:BoundField DataField="PESOLIQUIDO" HeaderText="Peso líquido" />
                <asp:BoundField DataField="CODCLASSIFICACAO" HeaderText="Classificação" />
                <asp:BoundField DataField="USUARIOINC" HeaderText="Usuário" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 50 NUMBOX CODIGO, * FROM ZLOTEPRDAUXMAIN(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY DATAINCLUSAO DESC">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script>$('.table').DataTable({ fixedHeader: true, scrollY: 400, paginate: false, language: { 'info': 'Total de _END_ Registro(s)', 'emptyTable': 'Nenhum registro para exibir.' } });</script>
</asp:Content>

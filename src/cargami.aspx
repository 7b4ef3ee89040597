<%@ Page Title="Cargas mercado interno" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cargami.aspx.cs" Inherits="Zaltator.cargami" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><asp:Label ID="Label1" runat="server" Text="Cargas mercado interno" /></h3>
        <p>Pedido: <input type="text" name="input_pedido" id="input_pedido" />
            Carregamento de <input type="date" name="input_data1" id="input_data1" /> a <input type="date" name="input_data2" id="input_data2" />
            Cliente: <select name="codcfo" id="codcfo"><option value="">Todos</option></select>
            <asp:UpdatePanel ID="UpdatePanel1" runat="server" RenderMode="Inline">
                <ContentTemplate>
                    <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
                    <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='cargami.aspx'; return false;" />
                </ContentTemplate>
            </asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true" EmptyDataText="Nenhuma carga encontrada.">
                    <Columns>
                        <asp:TemplateField HeaderText="Carga"><ItemTemplate>
                            <a href='trackship.aspx?idcarga=<%# Eval("IDCARGA") %>'><%# Eval("IDCARGA") %></a>
                        </ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="PEDIDO" HeaderText="Pedido" />
                        <asp:BoundField DataField="DATACARREGAMENTO" HeaderText="Carregamento" DataFormatString="{0:dd/MM/yyyy}" />
                        <asp:BoundField DataField="CODCFO" HeaderText="Cód. cliente" />
                        <asp:BoundField DataField="CLIENTE" HeaderText="Cliente" />
                        <asp:BoundField DataField="LOTES" HeaderText="Lotes" />
                        <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT * FROM VWZALTATOR123 ORDER BY DATACARREGAMENTO DESC" />
    </form>
    <script>
        $.getJSON('singledit.aspx', { get: 'getquerysql', sql: 'clientes' }, function (r) {
            $.each(r, function (i, c) { $('#codcfo').append($('<option>').val(c.CODCFO).text(c.NOMEFANTASIA)); });
        });
    </script>
</asp:Content>

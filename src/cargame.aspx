<%@ Page Title="Cargas mercado externo" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cargame.aspx.cs" Inherits="Zaltator.cargame" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><asp:Label ID="Label1" runat="server" Text="Cargas mercado externo" /></h3>
        <p>Pedido: <input type="text" name="input_pedido" id="input_pedido" />
            Data do carregamento: <input type="date" name="input_data" id="input_data" />
            <asp:UpdatePanel ID="UpdatePanel1" runat="server" RenderMode="Inline">
                <ContentTemplate>
                    <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
                    <asp:Button ID="Button1" runat="server" Text="Limpar" OnClientClick="location.href='cargame.aspx'; return false;" />
                </ContentTemplate>
            </asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true" EmptyDataText="Nenhuma carga encontrada.">
                    <Columns>
                        <asp:TemplateField HeaderText="Pedido"><ItemTemplate>
                            <a href="#" onclick="window.open('cargamedet.aspx?idmov=<%# Eval("IDMOV") %>&order=<%# Eval("PEDIDO") %>&sub=<%# Eval("SUB") %>&coligada=<%# Eval("CODCOLIGADA") %>', '_blank', 'width=900,height=700'); return false;"><%# Eval("PEDIDO") %></a>
                        </ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="SUB" HeaderText="Carga" />
                        <asp:BoundField DataField="DATACARREGAMENTO" HeaderText="Carregamento" DataFormatString="{0:dd/MM/yyyy}" />
                        <asp:BoundField DataField="CLIENTE" HeaderText="Cliente" />
                        <asp:BoundField DataField="LOTES" HeaderText="Lotes" />
                        <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT * FROM VWZALTATOR121 ORDER BY DATACARREGAMENTO DESC" />
    </form>
</asp:Content>

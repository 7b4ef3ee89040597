<%@ Page Title="Contratos de câmbio" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cnt.aspx.cs" Inherits="Zaltator.cnt" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Contratos de câmbio <asp:Label ID="lbl" runat="server" /></h3>
        <p>Número: <input type="text" name="input_pedido" id="input_pedido" />
            Tipo: <select name="tipocontrato" id="tipocontrato"><option value=""></option><option>ACC</option><option>ACE</option><option>PRONTO</option></select>
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca_Click" />
            <a href="cntedit.aspx?id=-1">Novo contrato</a></p>
        <div class="modal2" style="display:none">Buscando...</div>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField HeaderText="Número"><ItemTemplate><a href='cntedit.aspx?id=<%# Eval("IDCNTCAMBIO") %>'><%# Eval("NUMERO") %></a></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="TIPOCNT" HeaderText="Tipo" />
                <asp:BoundField DataField="DESCRICAO" HeaderText="Descrição" />
                <asp:BoundField DataField="DATAFECHAMENTO" HeaderText="Fechamento" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="DATAVENCIMENTO" HeaderText="Vencimento" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="CODMOEDA" HeaderText="Moeda" />
                <asp:BoundField DataField="VALOR" HeaderText="Valor" DataFormatString="{0:n2}" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT TOP 50 * FROM ZCNTCAMBIO(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY DATAFECHAMENTO DESC">
            <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

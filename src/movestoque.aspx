<%@ Page Title="Movimento de estoque" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="movestoque.aspx.cs" Inherits="Zaltator.movestoque" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3><%: Title %></h3>
        <p>Data: <asp:TextBox ID="dataentrada" runat="server" TextMode="Date" />
            <asp:Button ID="btnentraestoque" runat="server" Text="Efetivar" OnClick="callws" /></p>
        <asp:GridView ID="GridView2" runat="server" DataSourceID="dsMovEstoque2" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Bloco" />
                <asp:BoundField DataField="CODUNDCONTROLE" HeaderText="Un." />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
            </Columns>
        </asp:GridView>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsMovEstoque" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="CODIGOPRD" HeaderText="Código" />
                <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" />
                <asp:BoundField DataField="CODUNDCONTROLE" HeaderText="Un." />
                <asp:BoundField DataField="QUANTIDADE" HeaderText="Quantidade" />
                <asp:BoundField DataField="DATAAPONTAMENTO" HeaderText="Apontamento" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsMovEstoque" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMovEstoque_Selecting"
            SelectCommand="SELECT A.IDPRODUTO, A.DATAAPONTAMENTO, B.CODIGOPRD, B.NOMEFANTASIA, B.CODUNDCONTROLE, A.QUANTIDADE FROM KATVORDEMMP A(NOLOCK), TPRD B(NOLOCK) WHERE B.IDPRD=A.IDPRODUTO AND B.CODCOLIGADA=A.CODCOLIGADA AND A.CODORDEM=@CODORDEM AND A.EFETIVADO=0 AND A.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:Parameter Name="CODORDEM" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMovEstoque2" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMovEstoque_Selecting">
            <SelectParameters><asp:Parameter Name="CODORDEM" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

<%@ Page Title="Repasses" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="oprepasse.aspx.cs" Inherits="Zaltator.oprepasse" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3>Repasses de chapas <a href="repasseedit.aspx">Novo repasse</a></h3>
        <p>Bloco: <asp:TextBox ID="bloco" runat="server" Width="80" /> <asp:Button ID="btnbusca" runat="server" Text="Buscar" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsRepasse" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="BLOCO" HeaderText="Bloco" />
                <asp:BoundField DataField="RGLOTE" HeaderText="Chapa" />
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:BoundField DataField="MOTIVO" HeaderText="Motivo" />
                <asp:BoundField DataField="OBSERVACAO" HeaderText="Observação" />
                <asp:BoundField DataField="DATAHORA" HeaderText="Data" DataFormatString="{0:dd/MM/yyyy}" />
                <asp:BoundField DataField="USUARIO" HeaderText="Usuário" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsRepasse" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" CancelSelectOnNullParameter="false"
            SelectCommand="SELECT TOP 200 A.BLOCO, B.RGLOTE, B.DESCRICAOLOTE, A.OBSERVACAO, A.DATAHORA, A.USUARIO, (SELECT DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE CODCOLIGADA=A.CODCOLIGADA AND CODATIVIDADE=A.CODMOTIVO) MOTIVO FROM ZREPASSE A(NOLOCK) JOIN ZLOTEPRDCOMPL B(NOLOCK) ON B.IDLOTE=A.IDLOTE AND B.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODCOLIGADA=@CODCOLIGADA AND (@BLOCO IS NULL OR A.BLOCO=@BLOCO) ORDER BY A.RECCREATEDON DESC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:ControlParameter Name="BLOCO" ControlID="bloco" PropertyName="Text" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

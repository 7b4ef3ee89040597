<%@ Page Title="Parecer técnico" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="parecertec.aspx.cs" Inherits="Zaltator.parecertec" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Parecer técnico - Bloco <asp:Label ID="lbl" runat="server" /></h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsBlockDetail">
            <ItemTemplate>
                <p>Material: <%# Eval("DESCRICAOLOTE") %> | Lote: <%# Eval("RGLOTE") %> | Status: <%# Eval("STATUSBLOCO") %> | Qualidade: <%# Eval("QUALIDADE") %></p>
                <p>Líquido: <%# Eval("COMPRIMENTOLIQUIDO") %> x <%# Eval("ALTURALIQUIDA") %> x <%# Eval("ESPESSURALIQUIDA") %> = <%# Eval("QUANTIDADELIQUIDA") %> m3</p>
                <p>Parecer: <%# Eval("PARECERTEC") %></p>
                <asp:Button ID="btnmovimento" runat="server" Text="Movimentos" OnClick="btnmovimento_Click" />
                <asp:Button ID="btnback" runat="server" Text="Voltar" OnClick="btnback_Click" OnClientClick="history.back(); return false;" />
            </ItemTemplate>
        </asp:FormView>
        <div id="divimgcarac" runat="server"></div>
        <asp:SqlDataSource ID="dsBlockDetail" runat="server" OnSelecting="dsBlockDetail_Selecting"
            SelectCommand="SELECT A.RGLOTE, REPLACE(A.DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, A.COMPRIMENTOLIQUIDO, A.ALTURALIQUIDA, A.ESPESSURALIQUIDA, A.QUANTIDADELIQUIDA, A.PARECERTEC, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) WHERE IDSTATUS=T.IDSTATUS) STATUSBLOCO FROM ZLOTEPRDCOMPL A(NOLOCK) LEFT JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=A.IDLOTE AND T.CODCOLIGADA=A.CODCOLIGADA WHERE A.IDLOTE = @idlote AND A.CODCOLIGADA = @coligada">
            <SelectParameters>
                <asp:Parameter Name="idlote" />
                <asp:Parameter Name="coligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

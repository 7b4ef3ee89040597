<%@ Page Title="Bloco" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="invblockdet.aspx.cs" Inherits="Zaltator.invblockdet" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Bloco <asp:Label ID="lbl" runat="server" /></h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsBlockDetail">
            <ItemTemplate>
                <p>Material: <%# Eval("DESCRICAOLOTE") %> | Lote: <%# Eval("RGLOTE") %> | Status: <%# Eval("STATUSBLOCO") %> | Qualidade: <%# Eval("QUALIDADE") %></p>
                <p>Bruto: <%# Eval("COMPRIMENTOBRUTO") %> x <%# Eval("ALTURABRUTA") %> x <%# Eval("ESPESSURABRUTA") %> = <%# Eval("QUANTIDADEBRUTA") %> m3</p>
                <p>Líquido: <%# Eval("COMPRIMENTOLIQUIDO") %> x <%# Eval("ALTURALIQUIDA") %> x <%# Eval("ESPESSURALIQUIDA") %> = <%# Eval("QUANTIDADELIQUIDA") %> m3</p>
                <p>Localização: <%# Eval("CODLOCALIZACAO") %> | Saldo: <%# Eval("SALDO") %> | Entrada: <%# Eval("DATAENTRADA", "{0:dd/MM/yyyy}") %> | Quadrote: <%# Eval("QUADROTE") %> | Prancha: <%# Eval("PRANCHA") %></p>
                <asp:Button ID="btnmovimento" runat="server" Text="Movimentos" OnClick="btnmovimento_Click" />
                <a href='parecertec.aspx?idlote=<%# Eval("IDLOTE") %>&block=<%# Eval("NUMBLORIGEM") %>&coligada=<%# Eval("CODCOLIGADA") %>&guid=<%# Eval("GUID") %>'>Parecer técnico</a>
                <asp:Button ID="btnback" runat="server" Text="Voltar" OnClick="btnback_Click" OnClientClick="history.back(); return false;" />
            </ItemTemplate>
        </asp:FormView>
        <h4>Fotos</h4>
        <div id="divimgcarac" runat="server"></div>
        <p><asp:FileUpload ID="FileUpload1" runat="server" multiple="multiple" accept="image/*" />
            <asp:Button ID="UploadButton" runat="server" Text="Enviar fotos" OnClick="UploadButton_Click" /></p>
        <input type="file" id="File1" runat="server" visible="false" />
        <input type="submit" id="Submit1" runat="server" visible="false" value="Enviar" onserverclick="UploadImage" />
        <asp:SqlDataSource ID="dsBlockDetail" runat="server" OnSelecting="dsBlockDetail_Selecting"
            SelectCommand="SELECT A.CODCOLIGADA, A.IDLOTE, A.NUMBLORIGEM, A.RGLOTE, A.GUID, REPLACE(A.DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, A.COMPRIMENTOBRUTO, A.ALTURABRUTA, A.ESPESSURABRUTA, A.QUANTIDADEBRUTA, A.COMPRIMENTOLIQUIDO, A.ALTURALIQUIDA, A.ESPESSURALIQUIDA, A.QUANTIDADELIQUIDA, A.CODLOCALIZACAO, A.PARECERTEC, B.QUADROTE, B.PRANCHA, T.DATAENTRADA, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, (SELECT DESCRICAO FROM TSTATUSLOTEPRD(NOLOCK) WHERE IDSTATUS=T.IDSTATUS) STATUSBLOCO, (SELECT SUM(SALDOFISICO2) FROM TLOTEPRDLOC(NOLOCK) WHERE IDLOTE=A.IDLOTE AND CODCOLIGADA=A.CODCOLIGADA) SALDO FROM ZLOTEPRDCOMPL A(NOLOCK) LEFT JOIN TLOTEPRD T(NOLOCK) ON T.IDLOTE=A.IDLOTE AND T.CODCOLIGADA=A.CODCOLIGADA LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON B.IDLOTE=A.IDLOTE AND B.CODCOLIGADA=A.CODCOLIGADA WHERE A.IDLOTE = @idlote AND A.CODCOLIGADA = @coligada">
            <SelectParameters>
                <asp:Parameter Name="idlote" />
                <asp:Parameter Name="coligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

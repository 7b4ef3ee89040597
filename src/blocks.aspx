<%@ Page Title="Blocos em estoque" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="blocks.aspx.cs" Inherits="Zaltator.blocks" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Blocos em estoque <asp:Label ID="lbl" runat="server" /></h3>
        <p>Bloco: <input type="text" name="input_num_bloco" id="input_num_bloco" />
            Material: <input type="text" name="input_material" id="input_material" />
            <asp:Button ID="btnfiltro" runat="server" Text="Buscar" OnClick="btnbuscacustomer_Click" />
            <asp:Button ID="Button3" runat="server" Text="Limpar" OnClientClick="location.href='blocks.aspx'; return false;" /></p>
        <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="upModal"><ProgressTemplate>Buscando...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upModal" runat="server">
            <ContentTemplate>
                <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocks" AutoGenerateColumns="false" CssClass="table" EmptyDataText="Nenhum bloco encontrado.">
                    <Columns>
                        <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                        <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                        <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                        <asp:BoundField DataField="COMPRIMENTOBRUTO" HeaderText="Comp. bruto" />
                        <asp:BoundField DataField="ALTURABRUTA" HeaderText="Alt. bruta" />
                        <asp:BoundField DataField="ESPESSURABRUTA" HeaderText="Larg. bruta" />
                        <asp:BoundField DataField="QUANTIDADEBRUTA" HeaderText="M3 bruto" />
                        <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp. líq." />
                        <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt. líq." />
                        <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Larg. líq." />
                        <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M3 líq." />
                        <asp:BoundField DataField="QUADROTE" HeaderText="Quadrote" />
                        <asp:BoundField DataField="PRANCHA" HeaderText="Prancha" />
                    </Columns>
                </asp:GridView>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:SqlDataSource ID="dsBlocks" runat="server"
            SelectCommand="SELECT A.CODCOLIGADA, QUANTIDADEBRUTA, A.IDLOTE, NUMBLORIGEM, REPLACE(DESCRICAOLOTE,'BLOCO - ','') DESCRICAOLOTE, COMPRIMENTOBRUTO, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ALTURABRUTA, ESPESSURABRUTA, ESPESSURALIQUIDA, QUANTIDADELIQUIDA, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=A.CODCLASSIFICACAO) QUALIDADE, QUADROTE, PRANCHA FROM ZLOTEPRDCOMPL A(NOLOCK) LEFT JOIN TLOTEPRDCOMPL B(NOLOCK) ON A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA LEFT JOIN TLOTEPRD(NOLOCK) ON A.IDLOTE=TLOTEPRD.IDLOTE AND TLOTEPRD.CODCOLIGADA=A.CODCOLIGADA AND TLOTEPRD.IDSTATUS=1 WHERE A.CODCOLIGADA = @codcoligada AND A.DESCRICAOLOTE LIKE 'BLOCO%' ORDER BY A.DESCRICAOLOTE, NUMBLORIGEM DESC">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT REPLACE(DESCRICAOLOTE,'BLOCO - ','') MATERIAL FROM ZLOTEPRDCOMPL(NOLOCK) WHERE CODCOLIGADA = @codcoligada AND DESCRICAOLOTE LIKE 'BLOCO%' ORDER BY 1">
            <SelectParameters>
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

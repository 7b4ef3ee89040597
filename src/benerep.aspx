<%@ Page Title="Repasse" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="benerep.aspx.cs" Inherits="Zaltator.benerep" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <h3 id="titleblock" runat="server">Repasse de chapas beneficiadas</h3>
        <p>Bloco: <asp:TextBox ID="tbBloco" runat="server" Width="80" />
            Estágio: <asp:DropDownList ID="estagioorigem" runat="server" DataSourceID="dsEstagios" DataTextField="DESCRICAO" DataValueField="DESCRICAO" />
            <asp:Button ID="btnbuscacustomer" runat="server" Text="Buscar" OnClick="btnBusca" /></p>
        <p>Estágio de destino: <asp:DropDownList ID="estagiofim" runat="server" DataSourceID="dsAcabados" DataTextField="DESCRICAO" DataValueField="CODTB3FAT" />
            Data: <asp:TextBox ID="datamov" runat="server" TextMode="Date" />
            Comprimento: <asp:TextBox ID="compmulti" runat="server" Width="60" /> Altura: <asp:TextBox ID="altmulti" runat="server" Width="60" />
            <input type="button" value="Aplicar a todas" onclick="aplica();" />
            <input type="button" value="Repassar" onclick="gera($('#estagiofim').val(), '', '');" /></p>
        <asp:GridView ID="GridView1" runat="server" DataSourceID="dsCarga" CssClass="table" ShowHeaderWhenEmpty="true" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="Chapa"><ItemTemplate>
                    <input type="checkbox" class="sel" /> <%# Eval("RGLOTE") %>
                    <input type="hidden" class="idlote" value='<%# Eval("IDLOTE") %>' /><input type="hidden" class="idprd" value='<%# Eval("IDPRD") %>' />
                    <input type="hidden" class="m2" value='<%# Eval("QUANTIDADELIQUIDA") %>' />
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                <asp:TemplateField HeaderText="Comp. bruto"><ItemTemplate><input class="compb" size="6" value='<%# Eval("COMPRIMENTOBRUTO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Alt. bruta"><ItemTemplate><input class="altb" size="6" value='<%# Eval("ALTURABRUTA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Comp. líquido"><ItemTemplate><input class="compl" size="6" value='<%# Eval("COMPRIMENTOLIQUIDO") %>' /></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="Alt. líquida"><ItemTemplate><input class="altl" size="6" value='<%# Eval("ALTURALIQUIDA") %>' /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="QUANTIDADELIQUIDA" HeaderText="M2" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsCarga" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.IDPRD, A.IDLOTE, DESCRICAOLOTE, RGLOTE, COMPRIMENTOBRUTO, ALTURABRUTA, QUANTIDADEBRUTA, QUANTIDADELIQUIDA, COMPRIMENTOLIQUIDO, ALTURALIQUIDA, ESPESSURALIQUIDA FROM ZLOTEPRDCOMPL A(NOLOCK), TLOTEPRDLOC B(NOLOCK) WHERE A.IDLOTE=B.IDLOTE AND A.CODCOLIGADA=B.CODCOLIGADA AND NUMBLORIGEM=''" />
        <asp:SqlDataSource ID="dsEstagios" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DESCRICAO FROM TTB3(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY CODTB3FAT DESC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAcabados" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODTB3FAT, DESCRICAO FROM TTB3(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODTB3FAT IN (SELECT CAST(EXECUCAO AS VARCHAR) FROM KATIVIDADE(NOLOCK) WHERE ATIVO=1 AND CODCOLIGADA=TTB3.CODCOLIGADA) ORDER BY CODTB3FAT">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
    <script src="benef.js"></script>
</asp:Content>

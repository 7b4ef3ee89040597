<%@ Page Title="Serrada" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="orderedit.aspx.cs" Inherits="Zaltator.orderedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEditPedido" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Serrada <%: Request.QueryString["order"] %></h3>
        <asp:HiddenField ID="status" runat="server" />
        <p><asp:Button ID="btnconcluir" runat="server" Text="Concluir" /> <asp:Button ID="btngeranft" runat="server" Text="Gerar NFT" /></p>
        <h4>Blocos</h4>
        <p>Bloco: <asp:TextBox ID="buscabloco" runat="server" />
            <asp:UpdatePanel ID="UpdatePanel6" runat="server" RenderMode="Inline"><ContentTemplate><asp:Button ID="btndfd" runat="server" Text="Buscar" /></ContentTemplate></asp:UpdatePanel>
            <asp:UpdatePanel ID="dropdownpanel" runat="server" RenderMode="Inline"><ContentTemplate>
                <asp:DropDownList ID="DropDownList4" runat="server" DataSourceID="dsAptBloco" DataTextField="BLOCO" DataValueField="IDLOTE" />
            </ContentTemplate></asp:UpdatePanel>
            Chapas: <asp:TextBox ID="qtdchapa1" runat="server" Width="50" /> <asp:TextBox ID="qtdchapa2" runat="server" Width="50" />
            <asp:TextBox ID="qtdchapa3" runat="server" Width="50" /> <asp:TextBox ID="qtdchapa4" runat="server" Width="50" />
            <asp:UpdatePanel ID="updatepanel4" runat="server" RenderMode="Inline"><ContentTemplate><asp:Button ID="Button1" runat="server" Text="Adicionar bloco" /></ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="updatepanel10" runat="server"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsBlocos" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>
        <h4>Consumo</h4>
        <p><asp:DropDownList ID="DropDownList1" runat="server" DataSourceID="dsCombo" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" />
            Quantidade: <asp:TextBox ID="qtdconsumo" runat="server" Width="80" />
            <asp:UpdatePanel ID="updatepanelbutton1" runat="server" RenderMode="Inline"><ContentTemplate><asp:Button ID="btnconfmodalconsumo" runat="server" Text="Apontar" /></ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsConsumo" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>
        <h4>Mão de obra</h4>
        <p><asp:DropDownList ID="DropDownList2" runat="server" DataSourceID="dsAptMaoObra" DataTextField="NOMEFUNC" DataValueField="CODMO" />
            <asp:TextBox ID="modaldthrinicio" runat="server" TextMode="DateTimeLocal" /> <asp:TextBox ID="modaldthrfinal" runat="server" TextMode="DateTimeLocal" />
            <asp:UpdatePanel ID="updatepanel2" runat="server" RenderMode="Inline"><ContentTemplate><asp:Button ID="Button3" runat="server" Text="Apontar" /></ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel5" runat="server"><ContentTemplate>
            <asp:GridView ID="GridView3" runat="server" DataSourceID="dsMaoObra" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>
        <h4>Paradas</h4>
        <p><asp:DropDownList ID="DropDownList3" runat="server" DataSourceID="dsAptParada" DataTextField="DSCRAZAO" DataValueField="CODRAZAO" />
            <asp:TextBox ID="dthrparadainicio" runat="server" TextMode="DateTimeLocal" /> <asp:TextBox ID="dthrparadafim" runat="server" TextMode="DateTimeLocal" />
            <asp:TextBox ID="observacaoparada" runat="server" />
            <asp:UpdatePanel ID="updatepanel3" runat="server" RenderMode="Inline"><ContentTemplate><asp:Button ID="Button4" runat="server" Text="Apontar" /></ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel8" runat="server"><ContentTemplate>
            <asp:GridView ID="GridView4" runat="server" DataSourceID="dsParada" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>
        <h4>Custo</h4>
        <asp:UpdatePanel ID="UpdatePanel9" runat="server"><ContentTemplate>
            <asp:GridView ID="GridView5" runat="server" DataSourceID="dsCusto" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>
        <h4>Movimentos</h4>
        <asp:UpdatePanel ID="UpdatePanel7" runat="server"><ContentTemplate><asp:Button ID="btrefreshmov" runat="server" Text="Atualizar" /></ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanelMov" runat="server"><ContentTemplate>
            <asp:GridView ID="tablemov" runat="server" DataSourceID="dsMov" CssClass="table" ShowHeaderWhenEmpty="true" />
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT Z.RGLOTE BLOCO, Z.DESCRICAOLOTE MATERIAL, Z.QUANTIDADELIQUIDA M3, K.QTDCHAPA1, K.ESPCHAPA1, K.QTDCHAPA2, K.ESPCHAPA2, K.QTDCHAPA3, K.ESPCHAPA3, K.QTDCHAPA4, K.ESPCHAPA4 FROM ZKITEMMP K(NOLOCK) JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=K.IDLOTE AND Z.CODCOLIGADA=K.CODCOLIGADA WHERE K.CODORDEM=@CODORDEM AND K.CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptBloco" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT Z.IDLOTE, RGLOTE+' - '+DESCRICAOLOTE+' - '+CAST(COALESCE(Z.QUANTIDADELIQUIDA,0) AS VARCHAR)+' M3' BLOCO FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRDLOC T(NOLOCK) ON Z.IDLOTE=T.IDLOTE AND Z.CODCOLIGADA=T.CODCOLIGADA AND T.CODFILIAL=@CODFILIAL AND T.CODLOC=@CODLOC AND SALDOFISICO2>0.5 WHERE Z.CODCOLIGADA=@CODCOLIGADA AND DESCRICAOLOTE LIKE 'BLOCO%' AND RGLOTE=@FILTRORGLOTE AND Z.IDLOTE NOT IN (SELECT IDLOTE FROM ZKITEMMP(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND CODORDEM=@FILTROORDEM)">
            <SelectParameters><asp:SessionParameter Name="CODFILIAL" SessionField="codfilial" /><asp:SessionParameter Name="CODLOC" SessionField="codlocindustria" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:ControlParameter Name="FILTRORGLOTE" ControlID="buscabloco" PropertyName="Text" /><asp:QueryStringParameter Name="FILTROORDEM" QueryStringField="order" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsConsumo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT T.CODIGOPRD, T.NOMEFANTASIA PRODUTO, M.QUANTIDADE, M.EFETIVADO, M.RECCREATEDBY USUARIO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA ORDER BY M.IDATVORDEMMATERIAPRIMA">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCombo" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT T.IDPRD, T.NOMEFANTASIA FROM KCOMPONENTE K(NOLOCK) JOIN KESTRUTURA E(NOLOCK) ON E.CODESTRUTURA=K.CODESTRUTURA AND E.CODCOLIGADA=K.CODCOLIGADA JOIN TPRD T(NOLOCK) ON T.IDPRD=K.IDPRODUTO AND T.CODCOLIGADA=K.CODCOLIGADA WHERE E.FINALIDADE=1 AND E.STATUSESTR=1 AND K.OBRIGASERMATERIAPRIMA=0 AND K.CODCOLIGADA=@CODCOLIGADA ORDER BY T.NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMaoObra" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT A.CODMO, B.NOMEFUNC, A.DTHRINICIAL, A.DTHRFINAL FROM KMAOOBRAALOC A(NOLOCK) LEFT JOIN KMAOOBRA B(NOLOCK) ON B.CODMO=A.CODMO AND B.CODCOLIGADA=A.CODCOLIGADA WHERE A.CODORDEM=@CODORDEM AND A.CODCOLIGADA=@CODCOLIGADA ORDER BY A.DTHRINICIAL">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptMaoObra" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODMO, NOMEFUNC FROM KMAOOBRA(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY NOMEFUNC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsParada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT R.DSCRAZAO MOTIVO, P.DTHRINICIO, P.DTHRFIM, P.OBSERVACAO FROM KPARADAATV P(NOLOCK) LEFT JOIN KRAZAOPARADA R(NOLOCK) ON R.CODRAZAO=P.CODRAZAO AND R.CODCOLIGADA=P.CODCOLIGADA WHERE P.CODORDEM=@CODORDEM AND P.CODCOLIGADA=@CODCOLIGADA ORDER BY P.DTHRINICIO">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAptParada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODRAZAO, DSCRAZAO FROM KRAZAOPARADA(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DSCRAZAO">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsCusto" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT T.NOMEFANTASIA PRODUTO, SUM(M.QUANTIDADE) QUANTIDADE, SUM(M.QUANTIDADE*COALESCE(M.CUSTOMP,0)) CUSTO FROM KATVORDEMMP M(NOLOCK) JOIN TPRD T(NOLOCK) ON T.IDPRD=M.IDPRODUTO AND T.CODCOLIGADA=M.CODCOLIGADA WHERE M.CODORDEM=@CODORDEM AND M.CODCOLIGADA=@CODCOLIGADA GROUP BY T.NOMEFANTASIA">
            <SelectParameters><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDMOV, HORARIOEMISSAO DATAEMISSAO, NUMEROMOV, CODTMV, USUARIOCRIACAO FROM TMOV(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND (IDMOV IN (SELECT IDMOV FROM KMOVESTOQUE(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@CODORDEM) OR IDMOV IN (SELECT IDMOVNFT FROM KORDEM(NOLOCK) WHERE CODCOLIGADA=TMOV.CODCOLIGADA AND CODORDEM=@CODORDEM)) ORDER BY IDMOV DESC">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:QueryStringParameter Name="CODORDEM" QueryStringField="order" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

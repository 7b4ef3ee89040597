<%@ Page Title="Pedido de blocos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="OrderBlockDet.aspx.cs" Inherits="Zaltator.OrderBlockDet" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsMov" DataKeyNames="IDMOV" DefaultMode="Edit"
            OnInit="FormView1_Init" OnDataBound="FormView1_DataBound" OnItemInserted="FormView1_ItemInserted">
            <EditItemTemplate>
                <h3>Pedido de venda de blocos - Id <asp:Label ID="IDMOVLabel1" runat="server" Text='<%# Bind("IDMOV") %>' /></h3>
                <p>Número: <asp:TextBox ID="NUMEROMOVTextBox" runat="server" Text='<%# Bind("NUMEROMOV") %>' />
                    Cliente: <asp:DropDownList ID="CODCFODropDownList" runat="server" DataSourceID="dsClientes" DataTextField="NOMEFANTASIA" DataValueField="CODCFO"
                        AppendDataBoundItems="true" SelectedValue='<%# Bind("CODCFO") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList>
                    <asp:SqlDataSource ID="dsClientes" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
                        SelectCommand="SELECT CODCFO, NOMEFANTASIA FROM FCFO(NOLOCK) WHERE CODCOLIGADA=0 ORDER BY NOMEFANTASIA" />
                    Emissão: <asp:TextBox ID="DATAEMISSAOTextBox" runat="server" Text='<%# Bind("DATAEMISSAO", "{0:dd/MM/yyyy}") %>' /></p>
                <p>Desconto: <asp:TextBox ID="VALORDESCTextBox" runat="server" Text='<%# Bind("VALORDESC", "{0:n2}") %>' />
                    Seguro: <asp:TextBox ID="VALORSEGUROTextBox" runat="server" Text='<%# Bind("VALORSEGURO", "{0:n2}") %>' />
                    Frete: <asp:TextBox ID="VALORFRETETextBox" runat="server" Text='<%# Bind("VALORFRETE", "{0:n2}") %>' /></p>
                <p>Valor bruto: <asp:TextBox ID="VALORBRUTOTextBox" runat="server" ReadOnly="true" Text='<%# Bind("VALORBRUTO", "{0:n2}") %>' />
                    Valor líquido: <asp:TextBox ID="VALORLIQUIDOTextBox" runat="server" ReadOnly="true" Text='<%# Bind("VALORLIQUIDO", "{0:n2}") %>' /></p>
                <p><asp:LinkButton ID="btninsert" runat="server" CommandName="Insert" Text="Incluir pedido" />
                    <asp:LinkButton ID="btnpost" runat="server" OnClick="btnPost_Click" Text="Gravar" /></p>

                <h4>Itens</h4>
                <asp:GridView ID="GridViewItens" runat="server" DataSourceID="dsItens" DataKeyNames="IDMOV,NSEQITMMOV" AutoGenerateColumns="false" CssClass="table"
                    ShowHeaderWhenEmpty="true" OnRowUpdating="GridViewItens_RowUpdating" OnRowCommand="GridView1_RowCommand">
                    <Columns>
                        <asp:CommandField ShowEditButton="true" EditText="Preço" UpdateText="Gravar" CancelText="Cancelar" />
                        <asp:BoundField DataField="NSEQITMMOV" HeaderText="Item" ReadOnly="true" />
                        <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" ReadOnly="true" />
                        <asp:BoundField DataField="NOMEFANTASIA" HeaderText="Produto" ReadOnly="true" />
                        <asp:BoundField DataField="QUANTIDADE" HeaderText="M3" ReadOnly="true" />
                        <asp:TemplateField HeaderText="Preço unitário">
                            <ItemTemplate><%# Eval("PRECOUNITARIO", "{0:n2}") %></ItemTemplate>
                            <EditItemTemplate><asp:TextBox ID="precounit" runat="server" Text='<%# Eval("PRECOUNITARIO", "{0:0.00}") %>' /></EditItemTemplate>
                        </asp:TemplateField>
                        <asp:BoundField DataField="VALORTOTALITEM" HeaderText="Total" ReadOnly="true" DataFormatString="{0:n2}" />
                        <asp:TemplateField><ItemTemplate>
                            <asp:LinkButton ID="btndela" runat="server" CommandName="Dela" CommandArgument='<%# Eval("IDLOTE") + ";" + Eval("NSEQITMMOV") %>' Text="Excluir" />
                        </ItemTemplate></asp:TemplateField>
                    </Columns>
                </asp:GridView>
                <asp:SqlDataSource ID="dsItens" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="itens_select"
                    SelectCommand="SELECT I.IDMOV, I.NSEQITMMOV, L.IDLOTE, Z.NUMBLORIGEM, P.NOMEFANTASIA, I.QUANTIDADE, I.PRECOUNITARIO, I.VALORTOTALITEM FROM TITMMOV I(NOLOCK) JOIN TITMLOTEPRD L(NOLOCK) ON L.IDMOV=I.IDMOV AND L.NSEQITMMOV=I.NSEQITMMOV AND L.CODCOLIGADA=I.CODCOLIGADA LEFT JOIN ZLOTEPRDCOMPL Z(NOLOCK) ON Z.IDLOTE=L.IDLOTE AND Z.CODCOLIGADA=L.CODCOLIGADA LEFT JOIN TPRD P(NOLOCK) ON P.IDPRD=I.IDPRD AND P.CODCOLIGADA=I.CODCOLIGADA WHERE I.IDMOV=@IDMOV AND I.CODCOLIGADA=@CODCOLIGADA ORDER BY I.NSEQITMMOV"
                    UpdateCommand="UPDATE TITMMOV SET RECMODIFIEDON=GETDATE() WHERE IDMOV=@IDMOV AND NSEQITMMOV=@NSEQITMMOV AND CODCOLIGADA=1">
                    <SelectParameters><asp:Parameter Name="IDMOV" /><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
                </asp:SqlDataSource>

                <h4>Blocos disponíveis</h4>
                <asp:GridView ID="GridViewBlocos" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table" ShowHeaderWhenEmpty="true">
                    <Columns>
                        <asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" /></ItemTemplate></asp:TemplateField>
                        <asp:BoundField DataField="IDLOTE" HeaderText="Lote" />
                        <asp:BoundField DataField="NUMBLORIGEM" HeaderText="Bloco" />
                        <asp:BoundField DataField="DESCRICAOLOTE" HeaderText="Material" />
                        <asp:BoundField DataField="COMPRIMENTOLIQUIDO" HeaderText="Comp." />
                        <asp:BoundField DataField="ALTURALIQUIDA" HeaderText="Alt." />
                        <asp:BoundField DataField="ESPESSURALIQUIDA" HeaderText="Larg." />
                        <asp:BoundField DataField="QUANTIDADE" HeaderText="M3" />
                        <asp:BoundField DataField="QUALIDADE" HeaderText="Qualidade" />
                        <asp:BoundField DataField="IDPRD" HeaderText="Produto" />
                    </Columns>
                </asp:GridView>
                <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsblocos_select"
                    SelectCommand="SELECT Z.IDLOTE, Z.NUMBLORIGEM, Z.DESCRICAOLOTE, Z.COMPRIMENTOLIQUIDO, Z.ALTURALIQUIDA, Z.ESPESSURALIQUIDA, L.SALDOFISICO2 QUANTIDADE, (SELECT DESCRICAO FROM ZCLASSIFICACAO(NOLOCK) WHERE CODCLASSIFICACAO=Z.CODCLASSIFICACAO) QUALIDADE, Z.IDPRD FROM ZLOTEPRDCOMPL Z(NOLOCK) JOIN TLOTEPRDLOC L(NOLOCK) ON L.IDLOTE=Z.IDLOTE AND L.CODCOLIGADA=Z.CODCOLIGADA AND L.SALDOFISICO2>0 WHERE Z.CODCOLIGADA=1 AND Z.DESCRICAOLOTE LIKE 'BLOCO%' AND Z.IDLOTE NOT IN (SELECT IDLOTE FROM TITMLOTEPRD(NOLOCK) WHERE CODCOLIGADA=1 AND IDMOV=@IDMOV) ORDER BY Z.NUMBLORIGEM">
                    <SelectParameters><asp:Parameter Name="IDMOV" /></SelectParameters>
                </asp:SqlDataSource>
                <p><asp:Button ID="btnincblocos" runat="server" Text="Incluir blocos no pedido" OnClick="incblocos_click" /></p>
            </EditItemTemplate>
        </asp:FormView>
        <asp:SqlDataSource ID="dsMov" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsMov_Selecting"
            SelectCommand="SELECT IDMOV, NUMEROMOV, CODCFO, DATAEMISSAO, VALORBRUTO, VALORLIQUIDO, VALORDESC, VALORSEGURO, VALORFRETE FROM TMOV(NOLOCK) WHERE IDMOV=@IDMOV AND CODCOLIGADA=@CODCOLIGADA"
            InsertCommand="INSERT INTO TMOV (CODCOLIGADA, IDMOV, USUARIOCRIACAO, STATUS, SUBSERIE, CODTMV, CODCOLCFO, NUMEROMOV, CODCFO, DATAEMISSAO, VALORBRUTO, VALORLIQUIDO, VALORDESC, VALORSEGURO, VALORFRETE) VALUES (@CODCOLIGADA, @IDMOV, @USUARIOCRIACAO, @STATUS, @SUBSERIE, @CODTMV, 0, @NUMEROMOV, @CODCFO, @DATAEMISSAO, @VALORBRUTO, @VALORLIQUIDO, @VALORDESC, @VALORSEGURO, @VALORFRETE)"
            UpdateCommand="UPDATE TMOV SET NUMEROMOV=@NUMEROMOV, CODCFO=@CODCFO, CODCOLCFO=0, DATAEMISSAO=@DATAEMISSAO, VALORDESC=@VALORDESC, VALORSEGURO=@VALORSEGURO, VALORFRETE=@VALORFRETE, VALORBRUTO=(SELECT ROUND(SUM(QUANTIDADE*PRECOUNITARIO),2) FROM TITMMOV(NOLOCK) WHERE IDMOV=TMOV.IDMOV AND CODCOLIGADA=TMOV.CODCOLIGADA), VALORLIQUIDO=COALESCE((SELECT ROUND(SUM(QUANTIDADE*PRECOUNITARIO),2) FROM TITMMOV(NOLOCK) WHERE IDMOV=TMOV.IDMOV AND CODCOLIGADA=TMOV.CODCOLIGADA),0)-COALESCE(@VALORDESC,0)+COALESCE(@VALORSEGURO,0)+COALESCE(@VALORFRETE,0)+COALESCE(VALORDESP,0) WHERE IDMOV=@IDMOV AND CODCOLIGADA=1">
            <SelectParameters><asp:Parameter Name="IDMOV" /><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
            <InsertParameters>
                <asp:Parameter Name="CODCOLIGADA" Type="Int16" /><asp:Parameter Name="IDMOV" Type="Int32" /><asp:Parameter Name="USUARIOCRIACAO" />
                <asp:Parameter Name="STATUS" /><asp:Parameter Name="SUBSERIE" /><asp:Parameter Name="CODTMV" />
                <asp:Parameter Name="DATAEMISSAO" Type="DateTime" /><asp:Parameter Name="VALORBRUTO" Type="Decimal" /><asp:Parameter Name="VALORLIQUIDO" Type="Decimal" />
                <asp:Parameter Name="VALORDESC" Type="Decimal" /><asp:Parameter Name="VALORSEGURO" Type="Decimal" /><asp:Parameter Name="VALORFRETE" Type="Decimal" />
            </InsertParameters>
            <UpdateParameters>
                <asp:Parameter Name="DATAEMISSAO" Type="DateTime" /><asp:Parameter Name="VALORBRUTO" Type="Decimal" /><asp:Parameter Name="VALORLIQUIDO" Type="Decimal" />
                <asp:Parameter Name="VALORDESC" Type="Decimal" /><asp:Parameter Name="VALORSEGURO" Type="Decimal" /><asp:Parameter Name="VALORFRETE" Type="Decimal" />
            </UpdateParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

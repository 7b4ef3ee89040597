<%@ Page Title="Componente" Language="C#" MasterPageFile="~/Lists.Master" AutoEventWireup="true" CodeBehind="kcompedit.aspx.cs" Inherits="Zaltator.kcompedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <form id="form1" runat="server">
        <h3><%: Title %></h3>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsComponente" DataKeyNames="IDAUTOINC" OnInit="FormView1_Init" OnDataBound="FormView1_DataBound"
            OnItemInserted="FormView1_ItemInserted" OnItemCommand="FormView1_ItemCommand" OnItemUpdating="FormView1_ItemUpdating">
            <EditItemTemplate>
                <p>Produto: <asp:DropDownList ID="produto" runat="server" DataSourceID="dsProdutos" DataTextField="NOMEFANTASIA" DataValueField="IDPRD" SelectedValue='<%# Bind("IDPRODUTO") %>'
                    onchange="$('#nomefantasia').val($(this).find(':selected').text())" />
                    <asp:HiddenField ID="nomefantasia" runat="server" Value='<%# Bind("NOMEFANTASIA") %>' /></p>
                <p>Quantidade: <asp:TextBox ID="qtdusada" runat="server" Text='<%# Bind("QTDUSADA") %>' /></p>
                <p>Processo: <asp:DropDownList ID="atividade" runat="server" DataSourceID="dsAtv" DataTextField="DSCATIVIDADE" DataValueField="CODATIVIDADE" SelectedValue='<%# Bind("CODATIVIDADE") %>' /></p>
                <asp:Button ID="btninsert" runat="server" Text="Incluir" CommandName="Insert" />
                <asp:Button ID="btnpost" runat="server" Text="Gravar" OnClick="btnPost_Click" />
                <asp:Button ID="btncancel" runat="server" Text="Cancelar" CommandName="Cancel" />
            </EditItemTemplate>
        </asp:FormView>
        <asp:SqlDataSource ID="dsComponente" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            OnSelecting="dsComponente_Selecting" OnUpdating="dsComponente_Updating" OnUpdated="dsComponente_Updated" OnInserting="dsComponente_Inserting"
            SelectCommand="SELECT C.IDAUTOINC, C.IDPRODUTO, P.NOMEFANTASIA, C.QTDUSADA, C.CODATIVIDADE FROM KCOMPONENTE C(NOLOCK) JOIN TPRD P(NOLOCK) ON P.IDPRD=C.IDPRODUTO AND P.CODCOLIGADA=C.CODCOLIGADA WHERE C.CODESTRUTURA=@CODESTRUTURA AND C.CODCOLIGADA=@CODCOLIGADA AND C.IDAUTOINC=@IDAUTOINC"
            UpdateCommand="UPDATE KCOMPONENTE SET IDPRODUTO=@IDPRODUTO, QTDUSADA=@QTDUSADA, CODATIVIDADE=@CODATIVIDADE WHERE IDAUTOINC=@IDAUTOINC AND CODCOLIGADA=@CODCOLIGADA"
            InsertCommand="INSERT INTO KCOMPONENTE (CODCOLIGADA, IDAUTOINC, CODFILIAL, CODESTRUTURA, IDPRODUTO, CODATIVIDADE, QTDUSADA, OBRIGASERMATERIAPRIMA) VALUES (@CODCOLIGADA, @IDAUTOINC, @CODFILIAL, @CODESTRUTURA, @IDPRODUTO, @CODATIVIDADE, @QTDUSADA, 0)">
            <SelectParameters><asp:Parameter Name="CODESTRUTURA" /><asp:Parameter Name="CODCOLIGADA" /><asp:Parameter Name="IDAUTOINC" /></SelectParameters>
            <UpdateParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></UpdateParameters>
            <InsertParameters>
                <asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:Parameter Name="IDAUTOINC" />
                <asp:SessionParameter Name="CODFILIAL" SessionField="codfilial" /><asp:QueryStringParameter Name="CODESTRUTURA" QueryStringField="ficha" />
            </InsertParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsProdutos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT IDPRD, NOMEFANTASIA FROM TPRD(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA AND INATIVO=0 ORDER BY NOMEFANTASIA">
            <SelectParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsAtv" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnSelecting="dsAtv_Selecting"
            SelectCommand="SELECT CODATIVIDADE, DSCATIVIDADE FROM KATIVIDADE(NOLOCK) WHERE CODCOLIGADA=@CODCOLIGADA ORDER BY DSCATIVIDADE">
            <SelectParameters><asp:Parameter Name="CODCOLIGADA" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

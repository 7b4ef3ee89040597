<%@ Page Title="Contrato de câmbio" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="cntedit.aspx.cs" Inherits="Zaltator.cntedit" Culture="pt-BR" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Contrato de câmbio</h3>
        <div class="modal2" style="display:none">Gerando o lançamento a receber...</div>
        <asp:FormView ID="FormView1" runat="server" DataSourceID="dsConfig" DataKeyNames="IDCNTCAMBIO" DefaultMode="Edit"
            OnItemInserting="FormView1_ItemInserting" OnItemInserted="FormView1_ItemInserted" OnItemUpdating="FormView1_ItemUpdating">
            <InsertItemTemplate>
                <p>Tipo: <asp:DropDownList ID="TIPOCNT" runat="server" SelectedValue='<%# Bind("TIPOCNT") %>'>
                        <asp:ListItem Value="" Text="" /><asp:ListItem Text="ACC" /><asp:ListItem Text="ACE" /><asp:ListItem Text="PRONTO" /></asp:DropDownList>
                    Número: <asp:TextBox ID="numero" runat="server" Text='<%# Bind("NUMERO") %>' />
                    Descrição: <asp:TextBox ID="descricao" runat="server" Width="400" Text='<%# Bind("DESCRICAO") %>' /></p>
                <p>Fechamento: <asp:TextBox ID="datafechamento" runat="server" TextMode="Date" Text='<%# Bind("DATAFECHAMENTO", "{0:yyyy-MM-dd}") %>' />
                    Vencimento: <asp:TextBox ID="datavencimento" runat="server" TextMode="Date" Text='<%# Bind("DATAVENCIMENTO", "{0:yyyy-MM-dd}") %>' />
                    Valor: <asp:TextBox ID="valor" runat="server" Text='<%# Bind("VALOR", "{0:0.00}") %>' />
                    Moeda: <asp:DropDownList ID="CODMOEDA" runat="server" DataSourceID="dsMoeda" DataTextField="DESCRICAO" DataValueField="SIMBOLO" AppendDataBoundItems="true"
                        SelectedValue='<%# Bind("CODMOEDA") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList></p>
                <p>Caixa: <asp:DropDownList ID="CODCXA" runat="server" DataSourceID="dsCaixa" DataTextField="DESCRICAO" DataValueField="CODCXA" AppendDataBoundItems="true"
                        SelectedValue='<%# Bind("CODCXA") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList>
                    Filial: <asp:DropDownList ID="CODFILIAL" runat="server" DataSourceID="dsFilial" DataTextField="NOMEFANTASIA" DataValueField="CODFILIAL" AppendDataBoundItems="true"
                        SelectedValue='<%# Bind("CODFILIAL") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList></p>
                <asp:SqlDataSource ID="dsMoeda" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT SIMBOLO, DESCRICAO FROM GMOEDA(NOLOCK) ORDER BY DESCRICAO" />
                <asp:SqlDataSource ID="dsCaixa" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODCXA, DESCRICAO FROM FCXA(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY DESCRICAO">
                    <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
                </asp:SqlDataSource>
                <asp:SqlDataSource ID="dsFilial" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODFILIAL, NOMEFANTASIA FROM GFILIAL(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY CODFILIAL">
                    <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
                </asp:SqlDataSource>
                <p><asp:Button ID="btninsert" runat="server" CommandName="Insert" Text="Gravar" /> <a href="cnt.aspx">Voltar</a></p>
            </InsertItemTemplate>
            <EditItemTemplate>
                <p>Tipo: <asp:DropDownList ID="TIPOCNT" runat="server" SelectedValue='<%# Bind("TIPOCNT") %>'>
                        <asp:ListItem Value="" Text="" /><asp:ListItem Text="ACC" /><asp:ListItem Text="ACE" /><asp:ListItem Text="PRONTO" /></asp:DropDownList>
                    Número: <asp:TextBox ID="numero" runat="server" Text='<%# Bind("NUMERO") %>' />
                    Descrição: <asp:TextBox ID="descricao" runat="server" Width="400" Text='<%# Bind("DESCRICAO") %>' /></p>
                <p>Fechamento: <asp:TextBox ID="datafechamento" runat="server" TextMode="Date" Text='<%# Bind("DATAFECHAMENTO", "{0:yyyy-MM-dd}") %>' />
                    Vencimento: <asp:TextBox ID="datavencimento" runat="server" TextMode="Date" Text='<%# Bind("DATAVENCIMENTO", "{0:yyyy-MM-dd}") %>' />
                    Valor: <asp:TextBox ID="valor" runat="server" Text='<%# Bind("VALOR", "{0:0.00}") %>' />
                    Moeda: <asp:DropDownList ID="CODMOEDA" runat="server" DataSourceID="dsMoeda" DataTextField="DESCRICAO" DataValueField="SIMBOLO" AppendDataBoundItems="true"
                        SelectedValue='<%# Bind("CODMOEDA") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList></p>
                <p>Caixa: <asp:DropDownList ID="CODCXA" runat="server" DataSourceID="dsCaixa" DataTextField="DESCRICAO" DataValueField="CODCXA" AppendDataBoundItems="true"
                        SelectedValue='<%# Bind("CODCXA") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList>
                    Filial: <asp:DropDownList ID="CODFILIAL" runat="server" DataSourceID="dsFilial" DataTextField="NOMEFANTASIA" DataValueField="CODFILIAL" AppendDataBoundItems="true"
                        SelectedValue='<%# Bind("CODFILIAL") %>'><asp:ListItem Value="" Text="" /></asp:DropDownList></p>
                <asp:SqlDataSource ID="dsMoeda" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT SIMBOLO, DESCRICAO FROM GMOEDA(NOLOCK) ORDER BY DESCRICAO" />
                <asp:SqlDataSource ID="dsCaixa" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODCXA, DESCRICAO FROM FCXA(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY DESCRICAO">
                    <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
                </asp:SqlDataSource>
                <asp:SqlDataSource ID="dsFilial" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT CODFILIAL, NOMEFANTASIA FROM GFILIAL(NOLOCK) WHERE CODCOLIGADA=@codcoligada ORDER BY CODFILIAL">
                    <SelectParameters><asp:SessionParameter Name="codcoligada" SessionField="codcoligada" /></SelectParameters>
                </asp:SqlDataSource>
                <p><asp:Button ID="btnupdate" runat="server" CommandName="Update" Text="Gravar" /> <a href="cnt.aspx">Voltar</a></p>
            </EditItemTemplate>
        </asp:FormView>
        <asp:SqlDataSource ID="dsConfig" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT * FROM ZCNTCAMBIO(NOLOCK) WHERE IDCNTCAMBIO=@IDCNTCAMBIO AND CODCOLIGADA=@CODCOLIGADA"
            InsertCommand="INSERT INTO ZCNTCAMBIO (CODCOLIGADA, IDCNTCAMBIO, TIPOCNT, NUMERO, DESCRICAO, DATAFECHAMENTO, DATAVENCIMENTO, VALOR, CODMOEDA, CODCXA, CODFILIAL) VALUES (@CODCOLIGADA, @IDCNTCAMBIO, @TIPOCNT, @NUMERO, @DESCRICAO, @DATAFECHAMENTO, @DATAVENCIMENTO, @VALOR, @CODMOEDA, @CODCXA, @CODFILIAL)"
            UpdateCommand="UPDATE ZCNTCAMBIO SET TIPOCNT=@TIPOCNT, NUMERO=@NUMERO, DESCRICAO=@DESCRICAO, DATAFECHAMENTO=@DATAFECHAMENTO, DATAVENCIMENTO=@DATAVENCIMENTO, VALOR=@VALOR, CODMOEDA=@CODMOEDA, CODCXA=@CODCXA, CODFILIAL=@CODFILIAL WHERE IDCNTCAMBIO=@IDCNTCAMBIO AND CODCOLIGADA=@CODCOLIGADA">
            <SelectParameters><asp:QueryStringParameter Name="IDCNTCAMBIO" QueryStringField="id" /><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /></SelectParameters>
            <InsertParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:Parameter Name="IDCNTCAMBIO" /><asp:Parameter Name="DATAFECHAMENTO" Type="DateTime" /><asp:Parameter Name="DATAVENCIMENTO" Type="DateTime" /><asp:Parameter Name="VALOR" Type="Decimal" /><asp:Parameter Name="CODFILIAL" Type="Int16" /></InsertParameters>
            <UpdateParameters><asp:SessionParameter Name="CODCOLIGADA" SessionField="codcoligada" /><asp:Parameter Name="DATAFECHAMENTO" Type="DateTime" /><asp:Parameter Name="DATAVENCIMENTO" Type="DateTime" /><asp:Parameter Name="VALOR" Type="Decimal" /><asp:Parameter Name="CODFILIAL" Type="Int16" /></UpdateParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

<%@ Page Title="Apuração de custos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="costap1.aspx.cs" Inherits="Zaltator.costap1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Custo da serraria</h3>
        <p>Ano: <asp:DropDownList ID="ano" runat="server" DataSourceID="dsAno" DataTextField="ANO" DataValueField="ANO" />
            Mês: <asp:DropDownList ID="mes" runat="server">
                <asp:ListItem Value="1">Janeiro</asp:ListItem><asp:ListItem Value="2">Fevereiro</asp:ListItem><asp:ListItem Value="3">Março</asp:ListItem>
                <asp:ListItem Value="4">Abril</asp:ListItem><asp:ListItem Value="5">Maio</asp:ListItem><asp:ListItem Value="6">Junho</asp:ListItem>
                <asp:ListItem Value="7">Julho</asp:ListItem><asp:ListItem Value="8">Agosto</asp:ListItem><asp:ListItem Value="9">Setembro</asp:ListItem>
                <asp:ListItem Value="10">Outubro</asp:ListItem><asp:ListItem Value="11">Novembro</asp:ListItem><asp:ListItem Value="12">Dezembro</asp:ListItem>
            </asp:DropDownList>
            Tabela: <asp:DropDownList ID="dpTemplate" runat="server" DataSourceID="dsTabela" DataTextField="CODIGOTABELA" DataValueField="CODIGOTABELA" />
            <asp:Button ID="btngerar" runat="server" Text="Gerar" OnClick="gerark" /></p>
        <div class="modal2" style="display:none">Processando...</div>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <h4>Chapas serradas por material</h4>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table">
                <Columns>
                    <asp:TemplateField HeaderText="Material"><ItemTemplate>
                        <a target="_blank" href='detcost.aspx?ano=<%# ano.SelectedValue %>&mes=<%# mes.SelectedValue %>&material=<%# HttpUtility.UrlEncode(Eval("MATERIAL").ToString()) %>'><%# Eval("MATERIAL") %></a>
                    </ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="UNIDADES" HeaderText="Blocos" />
                    <asp:BoundField DataField="M3" HeaderText="M3" />
                    <asp:BoundField DataField="QTDCHAPAS" HeaderText="Chapas" />
                    <asp:BoundField DataField="M2" HeaderText="M2" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <h4>Componentes do custo</h4>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dscomponentes" AutoGenerateColumns="false" CssClass="table" OnSorted="GridView2_Sorted">
                <Columns>
                    <asp:BoundField DataField="DESCRICAO" HeaderText="Componente" />
                    <asp:BoundField DataField="VALOR" HeaderText="Valor" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel3" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <h4>Total do mês</h4>
            <asp:GridView ID="GridView3" runat="server" DataSourceID="dsTotal" AutoGenerateColumns="false" CssClass="table">
                <Columns>
                    <asp:TemplateField HeaderText="Blocos"><ItemTemplate>
                        <a target="_blank" href='costap3.aspx?ano=<%# ano.SelectedValue %>&mes=<%# mes.SelectedValue %>'><%# Eval("QTDBLOCOS") %></a>
                    </ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="TOTALM3" HeaderText="M3" />
                    <asp:BoundField DataField="TOTALCHAPAS" HeaderText="Chapas" />
                    <asp:BoundField DataField="M2" HeaderText="M2" />
                    <asp:BoundField DataField="CUSTO" HeaderText="Custo" />
                    <asp:BoundField DataField="CUSTOM2" HeaderText="Custo por M2" DataFormatString="{0:N2}" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT NULL WHERE 1=0"><SelectParameters /></asp:SqlDataSource>
        <asp:SqlDataSource ID="dscomponentes" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT NULL WHERE 1=0"><SelectParameters /></asp:SqlDataSource>
        <asp:SqlDataSource ID="dsTotal" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT NULL WHERE 1=0"><SelectParameters /></asp:SqlDataSource>
        <asp:SqlDataSource ID="dsTabela" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT DISTINCT CODIGOTABELA FROM ZZALTATOR101B(NOLOCK) ORDER BY CODIGOTABELA" />
        <asp:SqlDataSource ID="dsAno" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT YEAR(GETDATE())-N ANO FROM (VALUES (0),(1),(2),(3),(4),(5)) T(N) ORDER BY 1 DESC" />
    </form>
</asp:Content>

<%@ Page Title="Custo por bloco" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="costap2.aspx.cs" Inherits="Zaltator.costap2" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Custo por bloco</h3>
        <p>Bloco: <asp:TextBox ID="numerobloco" runat="server" /> <asp:Button ID="btngerar" runat="server" Text="Buscar" OnClick="gerark" /></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <h4>Chapas</h4>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsBlocos" AutoGenerateColumns="false" CssClass="table">
                <Columns>
                    <asp:BoundField DataField="MATERIAL" HeaderText="Chapa" />
                    <asp:BoundField DataField="CODORDEM" HeaderText="Ordem" />
                    <asp:BoundField DataField="QTDCHAPAS" HeaderText="Chapas" />
                    <asp:BoundField DataField="M2" HeaderText="M2" />
                    <asp:BoundField DataField="CUSTO" HeaderText="Custo por M2" DataFormatString="{0:N2}" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <h4>Serrada</h4>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsSerrada" AutoGenerateColumns="false" CssClass="table">
                <Columns>
                    <asp:BoundField DataField="CODORDEM" HeaderText="Ordem" />
                    <asp:BoundField DataField="MES" HeaderText="Mês" />
                    <asp:BoundField DataField="ANO" HeaderText="Ano" />
                    <asp:BoundField DataField="MATERIAL" HeaderText="Material" />
                    <asp:BoundField DataField="M3" HeaderText="M3" />
                    <asp:BoundField DataField="QTDCHAPAS" HeaderText="Chapas" />
                    <asp:BoundField DataField="M2" HeaderText="M2" />
                    <asp:BoundField DataField="CUSTO" HeaderText="Custo do bloco" DataFormatString="{0:N2}" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <asp:SqlDataSource ID="dsBlocos" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" SelectCommand="SELECT NULL WHERE 1=0"><SelectParameters /></asp:SqlDataSource>
        <asp:SqlDataSource ID="dsSerrada" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>"
            SelectCommand="SELECT CODORDEM, ANO, MES, MATERIAL, M3, QTDCHAPAS, M2, CUSTO FROM VWCUSTOSERRARIA002 WHERE BLOCO=@numerobloco AND CODCOLIGADA=@codcoligada ORDER BY CODORDEM">
            <SelectParameters>
                <asp:ControlParameter Name="numerobloco" ControlID="numerobloco" PropertyName="Text" ConvertEmptyStringToNull="false" />
                <asp:SessionParameter Name="codcoligada" SessionField="codcoligada" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

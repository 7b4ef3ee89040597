<%@ Page Title="Documentos pós-embarque" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="vincdocpos.aspx.cs" Inherits="Zaltator.vincdocpos" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="titleblock" runat="server">Documentos pós-embarque <asp:Label ID="lbl" runat="server" /></h3>
        <p>Nota fiscal: <asp:TextBox ID="numerobloco" runat="server" />
            <asp:UpdatePanel ID="upbotao" runat="server" RenderMode="Inline"><ContentTemplate>
                <asp:Button ID="btndf" runat="server" Text="Buscar" OnClick="gerark" />
            </ContentTemplate></asp:UpdatePanel></p>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView1" runat="server" DataSourceID="dsPosEmbarque" AutoGenerateColumns="false" CssClass="table" EmptyDataText="Nenhuma nota fiscal encontrada.">
                <Columns>
                    <asp:BoundField DataField="IDMOV" HeaderText="Id mov." />
                    <asp:BoundField DataField="NUMEROMOV" HeaderText="Nota" />
                    <asp:BoundField DataField="CODTMV" HeaderText="Tipo" />
                    <asp:BoundField DataField="DATAEMISSAO" HeaderText="Emissão" DataFormatString="{0:dd/MM/yyyy}" />
                    <asp:BoundField DataField="CODCFO" HeaderText="Cód. cliente" />
                    <asp:BoundField DataField="CLIENTE" HeaderText="Cliente" />
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <p>Documento: <input type="file" id="File1" runat="server" />
            <input type="submit" id="Submit1" runat="server" value="Anexar" /></p>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:GridView ID="GridView2" runat="server" DataSourceID="dsFiles" AutoGenerateColumns="false" CssClass="table" EmptyDataText="Nenhum documento anexado.">
                <Columns>
                    <asp:TemplateField HeaderText="Documento"><ItemTemplate>
                        <a target="_blank" href='<%# Eval("COMPLETO") %>'><%# Eval("ARQUIVO") %></a>
                    </ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="DATA" HeaderText="Data" DataFormatString="{0:dd/MM/yyyy HH:mm}" />
                    <asp:BoundField DataField="USUARIO" HeaderText="Usuário" />
                    <asp:TemplateField><ItemTemplate>
                        <asp:Button ID="btndel" runat="server" Text="Excluir" CommandArgument='<%# Eval("IDAUTOINC") %>' OnClick="delefile" OnClientClick="if(!confirm('Confirma excluir este documento ?')){return false;}" />
                    </ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate></asp:UpdatePanel>
        <div id="docarea" runat="server"></div>
        <asp:SqlDataSource ID="dsPosEmbarque" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>" OnDataBinding="dsPosEmbarque_DataBinding">
            <SelectParameters><asp:Parameter Name="numeromov" ConvertEmptyStringToNull="false" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="dsFiles" runat="server" ConnectionString="<%$ ConnectionStrings:stoneconnection %>">
            <SelectParameters><asp:Parameter Name="numeromov" ConvertEmptyStringToNull="false" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</asp:Content>

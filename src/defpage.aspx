<%@ Page Title="Defeitos" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="defpage.aspx.cs" Inherits="Zaltator.defpage" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Defeitos</h3>
        <div id="editform" data-tabela="ZSDDEFEITO" data-chave="CODDEFEITO" data-lista="defpage.aspx">
            <p>Código: <input type="text" id="CODDEFEITO" class="campo" maxlength="10" /> Descrição: <input type="text" id="DESCRICAO" class="campo" maxlength="60" size="50" /></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <input type="button" value="Excluir" onclick="excluir()" /> <input type="button" value="Novo" onclick="location.href = 'defpage.aspx?id=-1'" />
            <a href="defpage.aspx">Voltar</a>
        </div>
        <table id="lista" class="table" data-sql="defeitos" data-edit="defpage.aspx">
            <thead><tr><th>Código</th><th>Descrição</th></tr></thead><tbody></tbody>
        </table>
    </form>
    <script src="editform.js"></script>
</asp:Content>

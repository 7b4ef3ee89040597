<%@ Page Title="Atividade" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="katvedit.aspx.cs" Inherits="Zaltator.katvedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Atividade</h3>
        <div id="editform" data-tabela="KATIVIDADE" data-chave="CODATIVIDADE" data-coligada="1" data-lista="katividade.aspx">
            <p>Código: <input type="text" id="CODATIVIDADE" class="campo" maxlength="15" /></p>
            <p>Descrição: <input type="text" id="DSCATIVIDADE" class="campo" maxlength="60" size="50" /></p>
            <p>Execução: <input type="number" id="EXECUCAO" class="campo" />
                Ativa: <select id="ATIVO" class="campo"><option value="1">Sim</option><option value="0">Não</option></select></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <input type="button" value="Excluir" onclick="excluir()" />
            <a href="katividade.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>

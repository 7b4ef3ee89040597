<%@ Page Title="Posto de trabalho" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="postosedit.aspx.cs" Inherits="Zaltator.postoedit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <form id="frmEdit" runat="server">
        <h3>Posto de trabalho</h3>
        <div id="editform" data-tabela="KPOSTO" data-chave="CODPOSTO" data-coligada="1" data-lista="postos.aspx">
            <p>Código: <input type="text" id="CODPOSTO" class="campo" maxlength="15" /></p>
            <p>Descrição: <input type="text" id="DSCPOSTO" class="campo" maxlength="60" size="50" /></p>
            <p>Centro de custo: <input type="text" id="CODCCUSTO" class="campo" /> <a href="#" onclick="window.open('listccusto.aspx', '_blank', 'width=600,height=500'); return false;">...</a>
                Departamento: <input type="text" id="CODDEPARTAMENTO" class="campo" /> <a href="#" onclick="window.open('listdep.aspx', '_blank', 'width=600,height=500'); return false;">...</a></p>
            <p>Local de estoque intermediário: <input type="text" id="LOCALESTOQUEINTERMEDIARIO" class="campo" maxlength="15" /></p>
            <input type="button" value="Gravar" onclick="gravar()" /> <input type="button" value="Excluir" onclick="excluir()" />
            <a href="postos.aspx">Voltar</a>
        </div>
    </form>
    <script src="editform.js"></script>
</asp:Content>

<%@ WebService Language="C#" CodeBehind="webservices.asmx.cs" Class="Zaltator.webservices" %>

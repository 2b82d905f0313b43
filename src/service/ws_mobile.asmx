<%@ WebService Language="C#" CodeBehind="~/App_Code/service/ws_mobile.cs" Class="SyroLin.service.ws_mobile" %>

<%@ Application Codebehind="Global.asax.cs" Inherits="VueWebApi.WebApiApplication" Language="C#" %>

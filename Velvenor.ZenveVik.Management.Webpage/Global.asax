<%@ Application Codebehind="src/Global.asax.cs" Inherits="Velvenor.ZenveVik.Management.Webpage.MvcApplication" Language="C#" %>

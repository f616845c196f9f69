<%@ Application Codebehind="Global.asax.cs" Inherits="AlsaTia.WebApiApplication" Language="C#" %>

<%@ WebService Language="C#" CodeBehind="WSMelnoroTicketImport.cs" Class="WSMelnoroTicketImport.MelnoroTicketImport" %>

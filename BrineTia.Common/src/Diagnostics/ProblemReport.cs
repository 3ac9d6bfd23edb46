/*
 * Gathers a support request from the user's contact details, the problem description, its impact
 * and a service provider contact, and emails it with attachments through Send. Contact and service
 * provider fields persist per user in the registry, under a key built from the entry assembly
 * name. The constructor loads them, and SaveDefaults writes them back from both Send and the
 * finalizer. zzMessageBody renders the fields as bracketed sections of indented "caption = value"
 * lines. Registry and send failures are logged through Logging and not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace BrineTia.Common.Diagnostics
{
  public class ProblemReport
  {
    /// <summary>
    /// Each entry is listed in the message body and passed to the mail call after today's log file,
    /// which Send adds itself.
    /// </summary>
    public List<string> FilesToAttach { get; set; } = new List<string>();

    /// <summary>
    /// Stored values load before any object initializer runs, so initializer values win.
    /// </summary>
    public ProblemReport()
    {
      LoadDefaults();
    }

    /// <summary>
    /// Runs when the garbage collector chooses and may not run before the process ends, so it is no
    /// dependable save point; Send also calls SaveDefaults.
    /// </summary>
    ~ProblemReport()
    {
      SaveDefaults();
    }

    /// <summary>
    /// Reads from HKEY_CURRENT_USER. If any read throws, the exception is logged and the fields
    /// after it keep their current values. The problem and impact fields are never loaded or saved.
    /// </summary>
    public void LoadDefaults()
    {
      try
      {
        // Each dot in the entry assembly name becomes a registry subkey, so "A.B" is stored under
        // Software\BrineTia\A\B.
        string keyPath = Path.Combine("Software", "BrineTia", ApplicationInfo.EntryAssemblyName().Replace('.', '\\'));
        CompanyName = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, keyPath, "CompanyName", RegistryView.Default);
        string userPath = keyPath + "\\UserInformation";
        ContactName = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "Name", RegistryView.Default);
        PhoneNumber = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "Phone", RegistryView.Default);
        EmailAddress = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "Email", RegistryView.Default);
        // Stored as the enum name that SaveDefaults writes, with Unspecified passed as the
        // fallback.
        BestContactMethod = SafeCast.ToEnum<ContactMethodEnum>(RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "BestContactMethod", RegistryView.Default), ContactMethodEnum.Unspecified);
        string providerPath = keyPath + "\\ServiceProvider";
        // This is the only read given an extra true argument; SaveDefaults writes this value as a
        // DWord.
        CopyServiceProvider = RegistryHelper.GetRegistryValue<bool>(RegistryHive.CurrentUser, providerPath, "CopyOnCommunication", true, RegistryView.Default);
        ServiceProviderCompany = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, providerPath, "Company", RegistryView.Default);
        ServiceProviderRepresentative = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, providerPath, "Representative", RegistryView.Default);
        ServiceProviderPhone = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, providerPath, "Phone", RegistryView.Default);
        ServiceProviderEmail = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, providerPath, "Email", RegistryView.Default);
        ServiceProviderRelationship = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, providerPath, "Relationship", RegistryView.Default);
      }
      catch (Exception exception)
      {
        Logging.LogException(exception);
      }
    }

    /// <summary>
    /// A value is written only when it is non-empty, or for the contact method not Unspecified.
    /// Clearing a field therefore leaves the stored value in place, and the next load brings it
    /// back.
    /// </summary>
    public void SaveDefaults()
    {
      try
      {
        string keyPath = Path.Combine("Software", "BrineTia", ApplicationInfo.EntryAssemblyName().Replace('.', '\\'));
        if (CompanyName != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, keyPath, "CompanyName", CompanyName, RegistryValueKind.String, RegistryView.Default);
        string userInformationPath = keyPath + "\\UserInformation";
        if (ContactName != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userInformationPath, "Name", ContactName, RegistryValueKind.String, RegistryView.Default);
        if (PhoneNumber != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userInformationPath, "Phone", PhoneNumber, RegistryValueKind.String, RegistryView.Default);
        if (EmailAddress != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userInformationPath, "Email", EmailAddress, RegistryValueKind.String, RegistryView.Default);
        if (BestContactMethod != ContactMethodEnum.Unspecified) RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userInformationPath, "BestContactMethod", BestContactMethod.ToString(), RegistryValueKind.String, RegistryView.Default);
        string serviceProviderPath = keyPath + "\\ServiceProvider";
        // CopyOnCommunication is stored only when some provider text field is filled, so changing
        // just that flag with all provider fields empty is not kept.
        if ((ServiceProviderCompany != "") || (ServiceProviderRepresentative != "") || (ServiceProviderPhone != "") || (ServiceProviderEmail != "") || (ServiceProviderRelationship != ""))
          RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, serviceProviderPath, "CopyOnCommunication", CopyServiceProvider, RegistryValueKind.DWord, RegistryView.Default);
        if (ServiceProviderCompany != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, serviceProviderPath, "Company", ServiceProviderCompany, RegistryValueKind.String, RegistryView.Default);
        if (ServiceProviderRepresentative != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, serviceProviderPath, "Representative", ServiceProviderRepresentative, RegistryValueKind.String, RegistryView.Default);
        if (ServiceProviderPhone != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, serviceProviderPath, "Phone", ServiceProviderPhone, RegistryValueKind.String, RegistryView.Default);
        if (ServiceProviderEmail != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, serviceProviderPath, "Email", ServiceProviderEmail, RegistryValueKind.String, RegistryView.Default);
        if (ServiceProviderRelationship != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, serviceProviderPath, "Relationship", ServiceProviderRelationship, RegistryValueKind.String, RegistryView.Default);
      }
      catch (Exception exception)
      {
        Logging.LogException(exception);
      }
    }

    // Users Identity
    public string CompanyName { get; set; }
    public string ContactName { get; set; }
    public string PhoneNumber { get; set; }
    public string EmailAddress { get; set; }
    public ContactMethodEnum BestContactMethod { get; set; }


    // Problem
    public string ProblemType { get; set; }
    public string ProblemDescription { get; set; }
    public string ProblemBegan { get; set; }
    public string ProblemEnvironmentChanges { get; set; }
    public string ProblemForOtherUsers { get; set; }

    // Impact Involved
    public string ImpactDescription { get; set; }
    public SeverityEnum ImpactSeverity { get; set; }

    // Service Provider
    public bool CopyServiceProvider { get; set; }
    public string ServiceProviderCompany { get; set; }
    public string ServiceProviderRepresentative { get; set; }
    public string ServiceProviderPhone { get; set; }
    public string ServiceProviderEmail { get; set; }
    public string ServiceProviderRelationship { get; set; }


    /// <summary>
    /// Builds sections in a fixed order, leaves out any section whose lines were all skipped, and
    /// joins the sections with a blank line. A failure is logged and rethrown, so Send's handler
    /// logs it a second time.
    /// </summary>
    private string zzMessageBody()
    {
      try
      {
        var result = new List<string>();
        {
          var info = new List<string>();
          zzAddLine(info, "Company Name", CompanyName);
          zzAddLine(info, "Contact Name", ContactName);
          zzAddLine(info, "Phone Number", PhoneNumber);
          zzAddLine(info, "Email Address", EmailAddress);
          if (BestContactMethod != ContactMethodEnum.Unspecified) zzAddLine(info, "Best Contact Method", BestContactMethod.ToString());
          if (info.Count > 0) result.Add("[Users Information]\r\n" + string.Join("\r\n", info));
        }
        {
          var info = new List<string>();
          zzAddLine(info, "Type", ProblemType);
          zzAddLine(info, "Description", ProblemDescription);
          zzAddLine(info, "Began", ProblemBegan);
          zzAddLine(info, "Environment Changes", ProblemEnvironmentChanges);
          zzAddLine(info, "Other Users", ProblemForOtherUsers);
          if (info.Count > 0) result.Add("[Problem Information]\r\n" + string.Join("\r\n", info));
        }
        {
          var info = new List<string>();
          zzAddLine(info, "Description", ImpactDescription);
          // The severity name is never empty, so this section appears even with no description,
          // Unspecified included.
          zzAddLine(info, "Severity", Str.TitleCaseify(ImpactSeverity.ToString()));
          if (info.Count > 0) result.Add("[Impact of Problem]\r\n" + string.Join("\r\n", info));
        }
        {
          var info = new List<string>();
          zzAddLine(info, "Company Name", ServiceProviderCompany);
          zzAddLine(info, "Representative", ServiceProviderRepresentative);
          zzAddLine(info, "Phone Number", ServiceProviderPhone);
          zzAddLine(info, "Email Address", ServiceProviderEmail);
          zzAddLine(info, "Relationship", ServiceProviderRelationship);
          // The copy flag line is added only when some provider field is filled.
          if (info.Count > 0) result.Add("[Service Provider]\r\n    Copy On Communication: " + (CopyServiceProvider ? "Yes" : "No") + "\r\n" + string.Join("\r\n", info));
        }
        {
          var info = new List<string>();
          foreach (var fileName in FilesToAttach)
            zzAddLine(info, "Attachment", fileName);
          if (info.Count > 0) result.Add("[File Attachments]\r\n" + string.Join("\r\n", info));
        }
        {
          var info = new List<string>();
          var list = LoadedAssemblies.GetList();
          // Each assembly line already ends in CRLF before the join adds another, so the lines
          // come out separated by blank lines.
          foreach (var line in list)
            info.Add(line + "\r\n");
          if (info.Count > 0) result.Add("[Loaded Assemblies]\r\n" + string.Join("\r\n", info));
        }
        return string.Join("\r\n\r\n", result);
      }
      catch (Exception exception)
      {
        throw Logging.LogException(exception);
      }
    }

    /// <summary>
    /// Skips only the empty string; any other value becomes a four-space indented "caption = value"
    /// line.
    /// </summary>
    private void zzAddLine(List<string> lines, string caption, string data)
    {
      if (data == "") return;
      lines.Add("    " + caption + " = " + data);
    }

    /// <summary>
    /// Saves defaults first, so contact details persist even when sending fails; returns false
    /// after logging any exception.
    /// </summary>
    public bool Send()
    {
      try
      {
        SaveDefaults();
        var attachmentList = new List<string>();
        // Only today's log file is attached, and only if it exists.
        if (File.Exists(Logging.CurrentLogFileName())) attachmentList.Add(Logging.CurrentLogFileName());
        foreach (var file in FilesToAttach) attachmentList.Add(file);
        string ccTo = "";
        // Copies the provider only when requested and an address is set; the display name prefers
        // the representative, then the company, else the address stands bare.
        if (CopyServiceProvider && (ServiceProviderEmail != ""))
        {
          ccTo = ServiceProviderEmail;
          if (ServiceProviderRepresentative != "") ccTo = ServiceProviderRepresentative + " <" + ccTo + ">";
          else if (ServiceProviderCompany != "") ccTo = ServiceProviderCompany + " <" + ccTo + ">";
        }
        // The user's name and address go first in "Name <address>" form; the subject names the
        // product and its package version.
        Email.SendEmail(ContactName + " <" + EmailAddress + ">", ApplicationHelp.SupportEmail, "Technical Support for " + ApplicationInfo.EntryAssemblyProductName() + " version " + ApplicationInfo.PackageVersion(), zzMessageBody(), "", ccTo, null, attachmentList);
        return true;
      }
      catch (Exception exception)
      {
        Logging.LogException(exception);
        return false;
      }
    }

    /// <summary>
    /// Unspecified is the zero default; SaveDefaults skips it and the message body omits it.
    /// </summary>
    public enum ContactMethodEnum
    {
      Unspecified,
      Phone,
      Email
    }

    /// <summary>
    /// Unspecified is zero, so Level1 through Level5 have the numeric values 1 to 5, rising with
    /// impact.
    /// </summary>
    public enum SeverityEnum
    {
      Unspecified,
      Level1NoImpact,
      Level2MinimalImpact,
      Level3ModerateImpact,
      Level4HighImpact,
      Level5Critical,
    }
  }
}

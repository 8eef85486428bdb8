/*
 * A singleton entry point for importing reports as IRIS_JSON. It has three OpenReportFile
 * overloads that narrow down to one call. A bare path is wrapped in an ImportReportParam, a single
 * parameter is wrapped in a one-element list, and the list goes to ReportManager.OpenReportFile
 * together with the IRIS_JSON report type. promptImported and assetPackage pass through each step
 * unchanged, and the result comes straight from ReportManager. PropertyChanged is declared so the
 * instance can be bound, and OnPropertyChanged raises it.
 */
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ReportManager;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Documents;

namespace CommonControls.Code.MainPlayer.IrisReportManager {
  internal class IrisJsonManager 
    : Singleton<IrisJsonManager>,
      INotifyPropertyChanged {
    public ReportManager.ReportManager.OpenReportResult OpenReportFile(
      string file,
      bool promptImported = false,
      AssetPackage assetPackage = null) {
      // Only path is set on the new parameter; its other members keep their defaults.
      return this.OpenReportFile(new ImportReportParam()
      {
        path = file
      }, promptImported, assetPackage);
    }

    public ReportManager.ReportManager.OpenReportResult OpenReportFile(
      ImportReportParam file,
      bool promptImported = false,
      AssetPackage assetPackage = null) {
      // Wraps the single parameter in a list so that every overload ends in the list version.
      return this.OpenReportFile(new List<ImportReportParam>()
      {
        file
      }, promptImported, assetPackage);
    }

    public ReportManager.ReportManager.OpenReportResult OpenReportFile(
      List<ImportReportParam> files,
      bool promptImported = false,
      AssetPackage assetPackage = null) {
      // This call is the only place where the JSON report type is chosen.
      return ReportManager.ReportManager.OpenReportFile(ImportDatas.ReportType.IRIS_JSON, files, promptImported, assetPackage);
    }

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public virtual void OnPropertyChanged(string propertyName) {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      // Raising from a local copy avoids invoking a handler that was removed after the null check.
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

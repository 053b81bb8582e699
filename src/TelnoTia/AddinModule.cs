/*
 * Links Outlook mail to the King application, both from the user's side and in answer to King's
 * requests. The command bars, ribbon buttons and context menu item first pass a build-number
 * check, then send the selected or open mail to King. Before a mail is sent it gets King user
 * properties: "In King" plus sender and recipient text, gathered through a Redemption RDO session
 * that shares Outlook's own MAPI session. Public methods save a mail as MSG or MHTML, save its
 * attachments, or create a reply or forward, and then answer King with copy-data messages through
 * MsgHelper. AddinInitialize sets paths, build numbers and the Redemption DLL locations before
 * AddinStartupComplete hooks the Sent Mail folder, and AddinBeginShutdown disposes that hook.
 * Every COM object taken from Outlook or Redemption is released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using AddinExpress.MSO;
using AddinExpress.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;
using Microsoft.Win32;
using Microsoft.CSharp;


namespace TelnoTia {
    /// <summary>
    ///   Add-in Express Add-in Module
    /// </summary>
    [ProgId("TelnoTia.AddinModule")]
    [Guid("DB822DCA-A1FF-45C8-A009-08FE8E701772")]
    public class AddinModule : ADXAddinModule {
        /// <summary>
        /// Command codes for the copy-data messages exchanged with King. Requests and their answers
        /// sit in consecutive pairs: for example, olcRequestSaveToMsg (100) is answered in
        /// saveMailToFile with olcRespondSaveToMsg (101).
        /// </summary>
        public const int olcRequestSaveToMsg = 100;
        public const int olcRespondSaveToMsg = 101;
        public const int olcRequestSaveToHTM = 102;
        public const int olcRespondSaveToHTM = 103;
        public const int olcRequestSelectie = 104;
        public const int olcRespondSelectie = 105;
        public const int olcMsgToKingClick = 106;
        public const int olcMsgSavedInKing = 107;
        public const int olcSentMsgToKing = 108;
        public const int olcSentMsgSavedInKing = 109;
        public const int olcRequestMailActie = 110;
        public const int olcRespondMailActie = 111;
        public const int olcRequestSaveAttachments = 112;
        public const int olcRespondSaveAttachments = 113;
        public const int olcEnableOOMS = 114;
        public const int olcDisableOOMS = 115;
        public const int olcSync = 116;
        public const int olcSyncFinal = 117;
        public const int olcPing = 118;
        public const int PONG = 7179;
        public const string COPYDATAGUID = "9613F876-C037-4B55-B10B-6B9E72714AD1";
        /// <summary>
        /// Chooses how sendSelection reports the collected mails. smtBtnClick sends
        /// olcMsgToKingClick headed by the folder's admin code, smtDropReq answers
        /// olcRespondSelectie headed by DragIdent, and smtMsgBox sends nothing.
        /// </summary>
        public enum SelMsgType { smtMsgBox, smtBtnClick, smtDropReq };
        public enum SaveFileType { ftMsg = 100, ftMht = 101 }
        public enum MailActionType { matReply, matReplyAll, matForward }
        /// <summary>
        /// Outlook major version numbers, compared with HostMajorVersion. Below 12 (2007) the
        /// inspector uses the command bar instead of the ribbon button, and from 14 (2010) on the
        /// explorer command bar is kept out of the ribbon.
        /// </summary>
        public const int Outlook_Versie_XP = 10;
        public const int Outlook_Versie_2003 = 11;
        public const int Outlook_Versie_2007 = 12;
        public const int Outlook_Versie_2010 = 14;


        /// <summary>
        /// Created in AddinInitialize. Its DisableOOMWarnings flag is switched on before a message
        /// to King and switched back off by enableOOMS or when a send returns 0.
        /// </summary>
        private SecurityManager SecurityManager;
        /// <summary>
        /// Created in AddinInitialize, with AddIn pointing back to this module.
        /// </summary>
        private FrmMsgReceiver MsgReceiver;
        /// <summary>
        /// Stays null until AddinStartupComplete connects it to the Sent Mail folder, and is
        /// disposed in AddinBeginShutdown only if it was created.
        /// </summary>
        private OutlookItemsEvents eventObject = null;

        /// <summary>
        /// Static copies of the folder for which Outlook last built option pages. They are set in
        /// olEvents_NamespaceOptionPagesAdd.
        /// </summary>
        public static string currentOptionFolderName;
        public static string currentOptionFolderID;
        /// <summary>
        /// Read from the registry at initialization and passed to KingMeldingen.meldVersieOk before
        /// every user-triggered King action.
        /// </summary>
        public static string addinBuildNr;
        public static string kingBuildNr;
        /// <summary>
        /// Passed as the location argument to every ExceptionHelper.logException call in this
        /// module.
        /// </summary>
        public string kingAppDataPath;

        /// <summary>
        /// Shared channel to King: kingActief tells whether King is running, and
        /// sendCopyDataMessage delivers the comma-separated payloads.
        /// </summary>
        public MsgHelper msg = new MsgHelper();
        /// <summary>
        /// Collects subject, body and KingSyncParams of outgoing mails in olEvents_ItemSend.
        /// </summary>
        public SentItemHelper SentHelper = new SentItemHelper();
        /// <summary>
        /// Directory of the add-in assembly as a plain file path. It is the base for both
        /// Redemption DLL locations.
        /// </summary>
        private string addinPath;

        public AddinModule() {
            InitializeComponent();
        }
        /// <summary>
        /// Designer setup. It builds the same King actions twice, as command-bar buttons for
        /// Outlook versions without a ribbon and as ribbon buttons on the mail explorer and
        /// read-mail tabs, and wires every Outlook and module event to the handlers below. The two
        /// "Test - Uit King" buttons start hidden, and AddinInitialize shows them only in test
        /// mode.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.olEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.ExpCmdBar = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
            this.ExpCmdBtnNaarKing = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.imageList16 = new System.Windows.Forms.ImageList(this.components);
            this.ExpCmdBtnSync = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.CmdBarBtnTestUitKing = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.InspCmdBar = new AddinExpress.MSO.ADXOlInspectorCommandBar(this.components);
            this.InspCmdBtnNaarKing = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.ContextMenu = new AddinExpress.MSO.ADXContextMenu(this.components);
            this.ContextMenuItemToggleKingKolom = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.ContextMenuItemNaarKing = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.RibbonTabExp = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.RibbonGroupExp = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.RibbonButtonExpNaarKing = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.imageList32 = new System.Windows.Forms.ImageList(this.components);
            this.RibbonButtonExpSync = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.RibbonBtnExpTestUitKing = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.RibbonTabInsp = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.RibbonGroupInsp = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.RibbonButtonInspNaarKing = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.folderPage1 = new AddinExpress.MSO.ADXOlFolderPage(this.components);
            // 
            // olEvents
            //
            this.olEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.olEvents_ItemSend);
            this.olEvents.InspectorActivate += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.olEvents_InspectorActivate);
            this.olEvents.NamespaceOptionPagesAdd += new AddinExpress.MSO.ADXOlNamespaceOptionPages_EventHandler(this.olEvents_NamespaceOptionPagesAdd);
            this.olEvents.ItemContextMenuDisplay += new AddinExpress.MSO.ADXOlContextMenu_EventHandler(this.olEvents_ItemContextMenuDisplay);
            // 
            // ExpCmdBar
            // 
            this.ExpCmdBar.CommandBarName = "King";
            this.ExpCmdBar.CommandBarTag = "54c1a1af-717f-49b8-a85e-ac4d73e6d88d";
            this.ExpCmdBar.Controls.Add(this.ExpCmdBtnNaarKing);
            this.ExpCmdBar.Controls.Add(this.ExpCmdBtnSync);
            this.ExpCmdBar.Controls.Add(this.CmdBarBtnTestUitKing);
            this.ExpCmdBar.Description = "King";
            this.ExpCmdBar.Temporary = true;
            this.ExpCmdBar.UpdateCounter = 8;
            // 
            // ExpCmdBtnNaarKing
            // 
            this.ExpCmdBtnNaarKing.Caption = "Naar King";
            this.ExpCmdBtnNaarKing.ControlTag = "2d800883-d478-4915-9dd1-fdda34cba2fd";
            this.ExpCmdBtnNaarKing.Image = 0;
            this.ExpCmdBtnNaarKing.ImageList = this.imageList16;
            this.ExpCmdBtnNaarKing.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ExpCmdBtnNaarKing.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.ExpCmdBtnNaarKing.Temporary = true;
            this.ExpCmdBtnNaarKing.UpdateCounter = 8;
            this.ExpCmdBtnNaarKing.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.ExpCmdBtnNaarKing_Click);
            // 
            // imageList16
            // 
            this.imageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList16.ImageStream")));
            this.imageList16.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList16.Images.SetKeyName(0, "kroon16.png");
            this.imageList16.Images.SetKeyName(1, "kroonsync16.png");
            this.imageList16.Images.SetKeyName(2, "kroondel16.png");
            // 
            // ExpCmdBtnSync
            // 
            this.ExpCmdBtnSync.Caption = "Synchroniseren";
            this.ExpCmdBtnSync.ControlTag = "11400c66-4747-4371-b611-55d2bdb2d1dc";
            this.ExpCmdBtnSync.Image = 1;
            this.ExpCmdBtnSync.ImageList = this.imageList16;
            this.ExpCmdBtnSync.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ExpCmdBtnSync.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.ExpCmdBtnSync.Temporary = true;
            this.ExpCmdBtnSync.UpdateCounter = 12;
            this.ExpCmdBtnSync.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.ExpCmdBtnSync_Click);
            // 
            // CmdBarBtnTestUitKing
            // 
            this.CmdBarBtnTestUitKing.Caption = "Test - Uit King";
            this.CmdBarBtnTestUitKing.ControlTag = "15fa30bf-b22b-41ae-b12a-a550c66b908a";
            this.CmdBarBtnTestUitKing.Image = 2;
            this.CmdBarBtnTestUitKing.ImageList = this.imageList16;
            this.CmdBarBtnTestUitKing.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.CmdBarBtnTestUitKing.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.CmdBarBtnTestUitKing.Temporary = true;
            this.CmdBarBtnTestUitKing.UpdateCounter = 17;
            this.CmdBarBtnTestUitKing.Visible = false;
            this.CmdBarBtnTestUitKing.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.CmdBarBtnTestUitKing_Click);
            // 
            // InspCmdBar
            // 
            this.InspCmdBar.CommandBarName = "King";
            this.InspCmdBar.CommandBarTag = "abe74d81-8cce-4a3d-9c18-8dae965f5521";
            this.InspCmdBar.Controls.Add(this.InspCmdBtnNaarKing);
            this.InspCmdBar.Temporary = true;
            this.InspCmdBar.UpdateCounter = 5;
            // 
            // InspCmdBtnNaarKing
            // 
            this.InspCmdBtnNaarKing.Caption = "Naar King";
            this.InspCmdBtnNaarKing.ControlTag = "de7b0c11-60cf-498c-8243-695c9374611c";
            this.InspCmdBtnNaarKing.Image = 0;
            this.InspCmdBtnNaarKing.ImageList = this.imageList16;
            this.InspCmdBtnNaarKing.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.InspCmdBtnNaarKing.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.InspCmdBtnNaarKing.Temporary = true;
            this.InspCmdBtnNaarKing.UpdateCounter = 10;
            this.InspCmdBtnNaarKing.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.InspCmdBtnNaarKing_Click);
            // 
            // ContextMenu
            // 
            this.ContextMenu.CommandBarName = "Context Menu";
            this.ContextMenu.CommandBarTag = "e82bb43f-7865-480e-8678-40d1ccbb55c9";
            this.ContextMenu.Controls.Add(this.ContextMenuItemToggleKingKolom);
            this.ContextMenu.Controls.Add(this.ContextMenuItemNaarKing);
            this.ContextMenu.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.ContextMenu.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.ContextMenu.Temporary = true;
            this.ContextMenu.UpdateCounter = 10;
            // 
            // ContextMenuItemToggleKingKolom
            // 
            this.ContextMenuItemToggleKingKolom.BeginGroup = true;
            this.ContextMenuItemToggleKingKolom.Caption = "Toon King kolom";
            this.ContextMenuItemToggleKingKolom.ControlTag = "44620c30-b26f-4267-b833-62eb6ad0ef9a";
            this.ContextMenuItemToggleKingKolom.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ContextMenuItemToggleKingKolom.Temporary = true;
            this.ContextMenuItemToggleKingKolom.UpdateCounter = 11;
            this.ContextMenuItemToggleKingKolom.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.ContextMenuItemToggleKingKolom_Click);
            // 
            // ContextMenuItemNaarKing
            // 
            this.ContextMenuItemNaarKing.BeginGroup = true;
            this.ContextMenuItemNaarKing.Caption = "Naar King";
            this.ContextMenuItemNaarKing.ControlTag = "d04df522-7662-4932-b97e-8e72f7298e41";
            this.ContextMenuItemNaarKing.Image = 0;
            this.ContextMenuItemNaarKing.ImageList = this.imageList16;
            this.ContextMenuItemNaarKing.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ContextMenuItemNaarKing.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.ContextMenuItemNaarKing.Temporary = true;
            this.ContextMenuItemNaarKing.UpdateCounter = 9;
            this.ContextMenuItemNaarKing.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.ContextMenuItemNaarKing_Click);
            // 
            // RibbonTabExp
            // 
            this.RibbonTabExp.Caption = "King";
            this.RibbonTabExp.Controls.Add(this.RibbonGroupExp);
            this.RibbonTabExp.Id = "adxRibbonTab_1cbe39813a334e149e36432a414eb390";
            this.RibbonTabExp.IdMso = "TabMail";
            this.RibbonTabExp.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // RibbonGroupExp
            // 
            this.RibbonGroupExp.Caption = "King";
            this.RibbonGroupExp.Controls.Add(this.RibbonButtonExpNaarKing);
            this.RibbonGroupExp.Controls.Add(this.RibbonButtonExpSync);
            this.RibbonGroupExp.Controls.Add(this.RibbonBtnExpTestUitKing);
            this.RibbonGroupExp.Id = "adxRibbonGroup_4143bc7ed6974345ae06b1ce0d0ed363";
            this.RibbonGroupExp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RibbonGroupExp.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // RibbonButtonExpNaarKing
            // 
            this.RibbonButtonExpNaarKing.Caption = "Naar King";
            this.RibbonButtonExpNaarKing.Id = "adxRibbonButton_d66eb8d049c740a09b81804bd0cab8e3";
            this.RibbonButtonExpNaarKing.Image = 0;
            this.RibbonButtonExpNaarKing.ImageList = this.imageList32;
            this.RibbonButtonExpNaarKing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RibbonButtonExpNaarKing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.RibbonButtonExpNaarKing.Size = AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.RibbonButtonExpNaarKing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButtonExpNaarKing_OnClick);
            // 
            // imageList32
            // 
            this.imageList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList32.ImageStream")));
            this.imageList32.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList32.Images.SetKeyName(0, "KingKroon.ico");
            this.imageList32.Images.SetKeyName(1, "KingKroon_spec_sync.ico");
            this.imageList32.Images.SetKeyName(2, "kroondel32.png");
            // 
            // RibbonButtonExpSync
            // 
            this.RibbonButtonExpSync.Caption = "Synchro- niseren";
            this.RibbonButtonExpSync.Id = "adxRibbonButton_80603d08d68549deaa2f98196fe21130";
            this.RibbonButtonExpSync.Image = 1;
            this.RibbonButtonExpSync.ImageList = this.imageList32;
            this.RibbonButtonExpSync.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RibbonButtonExpSync.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.RibbonButtonExpSync.Size = AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.RibbonButtonExpSync.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButtonExpSync_OnClick);
            // 
            // RibbonBtnExpTestUitKing
            // 
            this.RibbonBtnExpTestUitKing.Caption = "Test - Uit King";
            this.RibbonBtnExpTestUitKing.Id = "adxRibbonButton_6e1245d73ccf4f0c894b94408795aa80";
            this.RibbonBtnExpTestUitKing.Image = 2;
            this.RibbonBtnExpTestUitKing.ImageList = this.imageList32;
            this.RibbonBtnExpTestUitKing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RibbonBtnExpTestUitKing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.RibbonBtnExpTestUitKing.Size = AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.RibbonBtnExpTestUitKing.Visible = false;
            this.RibbonBtnExpTestUitKing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonBtnExpTestUitKing_OnClick);
            // 
            // RibbonTabInsp
            // 
            this.RibbonTabInsp.Caption = "King";
            this.RibbonTabInsp.Controls.Add(this.RibbonGroupInsp);
            this.RibbonTabInsp.Id = "adxRibbonTab_6b3f724e0a71444f8c1c79a5ba7cea7b";
            this.RibbonTabInsp.IdMso = "TabReadMessage";
            this.RibbonTabInsp.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // RibbonGroupInsp
            // 
            this.RibbonGroupInsp.Caption = "King";
            this.RibbonGroupInsp.Controls.Add(this.RibbonButtonInspNaarKing);
            this.RibbonGroupInsp.Id = "adxRibbonGroup_11cfb30e5df84624b4551b0a7d1b8780";
            this.RibbonGroupInsp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RibbonGroupInsp.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            // 
            // RibbonButtonInspNaarKing
            // 
            this.RibbonButtonInspNaarKing.Caption = "Naar King";
            this.RibbonButtonInspNaarKing.Id = "adxRibbonButton_a28d2a9a911d4a9697f7608106ff71c3";
            this.RibbonButtonInspNaarKing.Image = 0;
            this.RibbonButtonInspNaarKing.ImageList = this.imageList32;
            this.RibbonButtonInspNaarKing.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RibbonButtonInspNaarKing.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
            this.RibbonButtonInspNaarKing.Size = AddinExpress.MSO.ADXRibbonXControlSize.ADXRibbonXControlSizeLarge;
            this.RibbonButtonInspNaarKing.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButtonInspNaarKing_OnClick);
            // 
            // folderPage1
            // 
            this.folderPage1.PageControl = null;
            this.folderPage1.PageTitle = "King opties";
            this.folderPage1.PageType = "TelnoTia.KingFolderOpties";
            // 
            // AddinModule
            // 
            this.AddinName = "TelnoTia";
            this.FolderPages.Add(this.folderPage1);
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);

        }

        #region Add-in Express automatic code
        // Required by Add-in Express - do not modify
        // the methods within this region
        public override System.ComponentModel.IContainer GetContainer() {
            // Creates the container lazily, so the designer components always have an owner.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        } // GetContainer
        /// <summary>
        /// COM registration and unregistration are both handed to Add-in Express.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t) {
            ADXAddinModule.ADXRegister(t);
        } // AddinRegister
        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t) {
            ADXAddinModule.ADXUnregister(t);
        } // AddinUnregister
        public override void UninstallControls() {
            base.UninstallControls();
        } // UninstallControls
        #endregion Add-in Express automatic code

        // List of designer variables
        private System.ComponentModel.IContainer components;
        private AddinExpress.MSO.ADXOlExplorerCommandBar ExpCmdBar;
        private AddinExpress.MSO.ADXCommandBarButton ExpCmdBtnNaarKing;
        private System.Windows.Forms.ImageList imageList16;
        private AddinExpress.MSO.ADXCommandBarButton ExpCmdBtnSync;
        private AddinExpress.MSO.ADXOlInspectorCommandBar InspCmdBar;
        private AddinExpress.MSO.ADXCommandBarButton InspCmdBtnNaarKing;
        private AddinExpress.MSO.ADXContextMenu ContextMenu;
        private AddinExpress.MSO.ADXCommandBarButton ContextMenuItemNaarKing;
        private AddinExpress.MSO.ADXRibbonTab RibbonTabExp;
        private AddinExpress.MSO.ADXRibbonGroup RibbonGroupExp;
        private AddinExpress.MSO.ADXRibbonButton RibbonButtonExpNaarKing;
        private AddinExpress.MSO.ADXRibbonButton RibbonButtonExpSync;
        private AddinExpress.MSO.ADXRibbonTab RibbonTabInsp;
        private AddinExpress.MSO.ADXRibbonGroup RibbonGroupInsp;
        private AddinExpress.MSO.ADXRibbonButton RibbonButtonInspNaarKing;
        private AddinExpress.MSO.ADXCommandBarButton ContextMenuItemToggleKingKolom;
        private AddinExpress.MSO.ADXOlFolderPage folderPage1;
        private AddinExpress.MSO.ADXCommandBarButton CmdBarBtnTestUitKing;
        private AddinExpress.MSO.ADXRibbonButton RibbonBtnExpTestUitKing;
        private ImageList imageList32;
        private ADXOutlookAppEvents olEvents;

        /// <summary>
        /// The host as Outlook's application interface; the as-cast gives null if the host is
        /// anything else.
        /// </summary>
        public Microsoft.Office.Interop.Outlook._Application OutlookApp {
            get{ return HostApplication as Microsoft.Office.Interop.Outlook._Application; }
        }

        private void WriteLog(string text){
        }


        /* ADD-IN MODULE EVENTS */

        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            WriteLog("telnotia gestart");
            // The receiver form gets a back-reference to this module through AddIn.
            MsgReceiver = new FrmMsgReceiver();
            MsgReceiver.AddIn = this;

            SecurityManager = new SecurityManager();

            addinPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            if (addinPath.Substring(0, "file:\\".Length) == "file:\\")
                addinPath = addinPath.Substring("file:\\".Length, addinPath.Length - "file:\\".Length);

            // RedemptionLoader loads the helper DLL that matches the process bitness from the
            // add-in directory, so every later new_RDOSession call depends on these two paths.
            RedemptionLoader.DllLocation64Bit = addinPath + "\\OlHelper64.dll";
            RedemptionLoader.DllLocation32Bit = addinPath + "\\OlHelper.dll";

            // From Outlook 2010 on, the ribbon tab carries its own buttons, so the explorer
            // command bar is not also placed in the ribbon.
            if (HostMajorVersion >= Outlook_Versie_2010)
                ExpCmdBar.UseForRibbon = false;

            // Test mode shows both buttons that strip every King property from the mails in the
            // current folder.
            if (RegHelper.readIsTestMode())
            {
                RibbonBtnExpTestUitKing.Visible = true;
                CmdBarBtnTestUitKing.Visible = true;
            }

            // Both build numbers are compared by meldVersieOk in every click handler, and the data
            // path is used for exception logs.
            addinBuildNr = RegHelper.readAddInBuildNr();
            kingBuildNr = RegHelper.readKingBuildNr();
            kingAppDataPath = RegHelper.readKingAppDataPath();

        } // AddinModule_AddinInitialize

        /// <summary>
        /// eventObject exists only once startup has completed, hence the null test.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e) {
            if ( eventObject != null )
                eventObject.Dispose();
        } //AddinModule_AddinBeginShutdown

        /// <summary>
        /// Hooks the Sent Mail folder only after startup has completed, when the default folders
        /// are available.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e) {
            eventObject = new OutlookItemsEvents(this);
            eventObject.ConnectTo(ADXOlDefaultFolders.olFolderSentMail, true);
        } // AddinModule_AddinStartupComplete


        /// <summary>
        /// Remembers the folder whose option pages are being built, in static fields that other
        /// code can read.
        /// </summary>
        private void olEvents_NamespaceOptionPagesAdd(object sender, object optionPages, object folder) {
            currentOptionFolderName = (folder as Outlook.MAPIFolder).Name;
            currentOptionFolderID = (folder as Outlook.MAPIFolder).EntryID;
        } //olEvents_NamespaceOptionPagesAdd

        /// <summary>
        /// Enables "Naar King" only for a mail that is already stored. Any COM error while reading
        /// the item is swallowed and leaves both flags false, which disables the button.
        /// </summary>
        private void olEvents_InspectorActivate(object sender, object inspector, string folderName) {
            Object CurrentItem = null;
            Outlook.MailItem aMail = null;
            bool senderNameEmpty = false;
            bool isStored = false;

            try {
                Outlook._Inspector insp = inspector as Outlook._Inspector;
                if (insp != null) {
                    CurrentItem = insp.CurrentItem;

                    if (CurrentItem is Outlook.MailItem) {
                        aMail = CurrentItem as Outlook.MailItem;
                        senderNameEmpty = (aMail.SenderName == string.Empty) || (aMail.SenderName == null);
                        // A mail gets an EntryID only once it has been saved, so a new compose
                        // window counts as not stored.
                        isStored = aMail.EntryID != null;
                    }
                }
            }
            catch {}
            finally {
                // The item references are released before the flags are used, and the flags keep
                // everything the UI update needs.
                if (aMail != null)
                    Marshal.ReleaseComObject(aMail);
                if (CurrentItem != null)
                    Marshal.ReleaseComObject(CurrentItem);
            }

            // Before Outlook 2007 only the command bar exists. It is hidden when the sender name
            // is empty, as with a compose window, and its button follows isStored; later versions
            // only toggle the ribbon button.
            if (HostMajorVersion < Outlook_Versie_2007) {
                if (senderNameEmpty)
                    InspCmdBar.Visible = false;
                InspCmdBtnNaarKing.Enabled = isStored;
            }
            else
                RibbonButtonInspNaarKing.Enabled = isStored;
        } //olEvents_InspectorActivate

        /// <summary>
        /// Every user-triggered King action here and below runs only when meldVersieOk accepts the
        /// add-in and King build numbers. The explorer button, the context menu item and the
        /// explorer ribbon button all send the selection as a button click.
        /// </summary>
        private void ExpCmdBtnNaarKing_Click(object sender) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                sendSelection(SelMsgType.smtBtnClick);
        } //ExpCmdBtnNaarKing_Click

        private void ExpCmdBtnSync_Click(object sender) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                performSync();
        } // ExpCmdBtnSync_Click

        private void InspCmdBtnNaarKing_Click(object sender) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                InspNaarKingClick();
        } //InspCmdBtnNaarKing_Click

        private void ContextMenuItemNaarKing_Click(object sender) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                sendSelection(SelMsgType.smtBtnClick);
        }//ContextMenuItemNaarKing_Click

        private void RibbonButtonExpNaarKing_OnClick(object sender, IRibbonControl control, bool pressed) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                sendSelection(SelMsgType.smtBtnClick);
        } //RibbonButtonExpNaarKing_OnClick

        private void RibbonButtonExpSync_OnClick(object sender, IRibbonControl control, bool pressed) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                performSync();
        } //RibbonButtonExpSync_OnClick

        private void RibbonButtonInspNaarKing_OnClick(object sender, IRibbonControl control, bool pressed) {
            if ( KingMeldingen.meldVersieOk(addinBuildNr,kingBuildNr ) )
                InspNaarKingClick();
        } //RibbonButtonInspNaarKing_OnClick

        /// <summary>
        /// The test actions skip the version check, since they only remove properties from Outlook
        /// items.
        /// </summary>
        private void CmdBarBtnTestUitKing_Click(object sender) {
            removeAllKingPropsFromFolderMail();
        } //CmdBarBtnTestUitKing_Click

        private void RibbonBtnExpTestUitKing_OnClick(object sender, IRibbonControl control, bool pressed) {
            removeAllKingPropsFromFolderMail();
        } //RibbonBtnExpTestUitKing_OnClick


        /// <summary>
        /// Reads a property by late binding with reflection. createRdSession uses it for
        /// MAPIOBJECT, which the interop interface does not expose.
        /// </summary>
        public object OLLateBoundPropertyGetHelper(object targetObject, string propertyName) {
            return targetObject.GetType().InvokeMember(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, targetObject, null, System.Globalization.CultureInfo.CurrentCulture);
        } //OLLateBoundPropertyGetHelper

        /// <summary>
        /// Takes the mail in the active inspector and hands it to singleItemClick. The inspector
        /// and item references are released even if that call throws.
        /// </summary>
        private void InspNaarKingClick() {
            Outlook.Inspector inspector = OutlookApp.ActiveInspector();
            object currentItem = inspector.CurrentItem;

            try {
                singleItemClick(currentItem);
            }
            finally {
                if ( currentItem != null )
                    Marshal.ReleaseComObject(currentItem);
                if ( inspector != null )
                    Marshal.ReleaseComObject(inspector);
            }
        }


        /// <summary>
        /// Creates an RDO session and hands it Outlook's MAPIOBJECT, so Redemption works in the
        /// logged-on Outlook profile without a second logon. Any failure is logged and returns
        /// false. The namespace is always released, and the session is released by the callers.
        /// </summary>
        public bool createRdSession ( ref RDOSession session ) {
            Outlook.NameSpace oNameSpace = null;
            try {
                session = RedemptionLoader.new_RDOSession();
                oNameSpace = OutlookApp.Session;
                session.MAPIOBJECT = OLLateBoundPropertyGetHelper(oNameSpace, "MAPIOBJECT");
                return session != null;
            }
            catch ( Exception e ) {
                ExceptionHelper.logException(kingAppDataPath,"Session",e);
                return false;
            }
            finally {
                if ( oNameSpace != null )
                    Marshal.ReleaseComObject(oNameSpace);
            }
        } //createRdSession


        /// <summary>
        /// Opens a mail in the session, either by EntryId or from an MSG file; EntryId wins
        /// whenever it is non-empty. For example, ("", "C:\x.msg") opens the file only if it
        /// exists, and ("", "") leaves rdMail as passed in, which callers set to null, so the
        /// result is false.
        /// </summary>
        public bool getRDOMail(RDOSession rdSession, ref RDOMail rdMail, string EntryId, string FromFileName) {
            if ( EntryId != "" )
                rdMail = rdSession.GetMessageFromID(EntryId, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            else if ( FromFileName != "" && File.Exists(FromFileName) )
                rdMail = rdSession.GetMessageFromMsgFile(FromFileName, false);

            return rdMail != null;
        } // getRDOMail


        /// <summary>
        /// Finds or adds a text user property and sets its value. It does not save the mail, so the
        /// caller has to call Save afterwards, as setAdresProps does once for all four properties.
        /// </summary>
        private void addSetUserTextProp(Outlook._MailItem aMail, string fieldName, string fieldVal) {
            Outlook.UserProperty p = null;
            try {
                p = aMail.UserProperties.Find(fieldName);
                if ( p == null )
                    p = aMail.UserProperties.Add(fieldName, Outlook.OlUserPropertyType.olText, false);
                if ( p != null ) {
                    p.Value = fieldVal;
                }
            }
            finally {
                if ( p != null )
                    Marshal.ReleaseComObject(p);
            }
        } //addSetUserTextProp


        /// <summary>
        /// Deletes a user property if present and saves the mail in every case, even when the
        /// property is missing or Find throws. Callers that remove several properties therefore
        /// save once per call.
        /// </summary>
        private void removeProp(Outlook._MailItem aMail, string fieldName) {
            Outlook.UserProperty p = null;
            try {
                p = aMail.UserProperties.Find(fieldName);
                if ( p != null )
                    p.Delete();
            }
            finally {
                aMail.Save();
                if ( p != null )
                    Marshal.ReleaseComObject(p);
            }
        } //removeProp


        /// <summary>
        /// Answers King's save-to-MSG or save-to-MHTML request. King's messages use ',' as the
        /// field separator, so commas inside paths arrive as '|' and are restored before use.
        /// </summary>
        public void saveMailToFile(rdoSaveAsType saveAsType,string EntryId, string FromFileName, string SaveToFileName,string WinHandle="") {
            RDOSession rdSession = null;
            RDOMail rdMail=null;

            FromFileName = FromFileName.Replace("|",",");

            if ( createRdSession(ref rdSession) ){
                try {
                    if ( getRDOMail(rdSession, ref rdMail, EntryId,FromFileName) ) {
                        try {
                            rdMail.SaveAs(SaveToFileName.Replace("|",","),saveAsType);
                        }
                        catch {
                            SaveToFileName = "";
                        }
                        // The MSG answer always goes out, while the MHTML answer goes out only
                        // while King is running. If no session or no mail could be opened, no
                        // answer is sent at all.
                        switch ( saveAsType ) {
                            case rdoSaveAsType.olMSG:
                                msg.sendCopyDataMessage(AddinModule.olcRespondSaveToMsg, SaveToFileName + "," + WinHandle, 0);
                                break;
                            case rdoSaveAsType.olMHTMLNoHeaders:
                                if ( msg.kingActief() )
                                    msg.sendCopyDataMessage(AddinModule.olcRespondSaveToHTM, SaveToFileName + "," + WinHandle, 0);
                                break;
                        }
                    }
                }
                finally {
                    if ( rdMail != null )
                        Marshal.ReleaseComObject(rdMail);
                    if ( rdSession != null )
                        Marshal.ReleaseComObject(rdSession);
                }
            }
        } //saveMailToFile

        /// <summary>
        /// Saves every attachment of an MSG file into SaveToPath and reports to King. The mail is
        /// opened by file name only, since the EntryId passed is empty.
        /// </summary>
        public void saveAttachmentsToFile(string FromFileName, string SaveToPath, string OpenFileName, string WinHandle="") {
            RDOSession rdSession = null;
            RDOMail rdMail = null;
            string res = "";

            FromFileName = FromFileName.Replace("|", ",");
            SaveToPath = SaveToPath.Replace("|", ",");

            if ( createRdSession(ref rdSession) ) {
                try {
                    if ( getRDOMail(rdSession, ref rdMail, "", FromFileName) ) {
                        try {
                            RDOAttachments attachs = rdMail.Attachments;
                            try {
                                if ( attachs.Count > 0 ) {
                                    // The folder is created only when there is at least one
                                    // attachment.
                                    if ( !Directory.Exists(SaveToPath) )
                                        Directory.CreateDirectory(SaveToPath);
                                    // RDO attachment indexes run from 1 to Count.
                                    for ( int i = 1; i <= attachs.Count; i++ ) {
                                        RDOAttachment a = attachs.Item(i);
                                        try {
                                            // GetFileName drops any directory part of the stored
                                            // attachment name, and "." or ".." is skipped. The
                                            // name is appended to SaveToPath without a separator,
                                            // so SaveToPath must end in one, for example "C:\tmp\"
                                            // + "a.pdf".
                                            string attachName = Path.GetFileName(a.FileName);
                                            if ( attachName == "." || attachName == ".." )
                                                continue;
                                            string destfile = SaveToPath + attachName;
                                            a.SaveAsFile(destfile);
                                        }
                                        finally {
                                            if ( a != null ) Marshal.ReleaseComObject(a);
                                        }
                                    }
                                }
                            }
                            catch(Exception exc) {
                                res = exc.Message;
                                SaveToPath = "";
                            }
                            finally {
                                if ( attachs != null ) Marshal.ReleaseComObject(attachs);
                            }
                        }
                        finally {
                          if ( rdMail != null )
                            Marshal.ReleaseComObject(rdMail);
                        }
                    }
                }
                finally {
                    if ( rdSession != null )
                        Marshal.ReleaseComObject(rdSession);
                    // The reply is built in this finally, so once a session exists it goes out
                    // even when the mail file was not found; in that case the flag is "1" and the
                    // error is empty. A failure gives, for example, "x.msg,1234,0,<error text>".
                    // Nothing is sent while King is not running.
                    string syncAttachs = "1";
                    if ( res != "" )
                        syncAttachs = "0";
                    if ( msg.kingActief() )
                        msg.sendCopyDataMessage(AddinModule.olcRespondSaveAttachments, OpenFileName + "," + WinHandle + "," + syncAttachs + "," + res, 0);
                }
            }
        } // saveAttachmentsToFile


        /// <summary>
        /// Creates a reply, reply-all or forward of a mail through Redemption and opens it for the
        /// user. syncParams, when given, are stored as the KingSyncParams property, and
        /// olEvents_ItemSend reads them when the new mail is sent.
        /// </summary>
        public void performMailAction(AddinModule.MailActionType matAction, string EntryId, string FromFileName,string syncParams) {
            RDOMail rdMail = null;
            RDOMail rdMailResult = null;
            Outlook.MailItem aMail = null;
            RDOSession rdSession = null;
            FromFileName = FromFileName.Replace("|", ",");
            string err = "";

            if ( createRdSession(ref rdSession) ) {
                try {
                    if ( getRDOMail(rdSession, ref rdMail, EntryId, FromFileName) ) {
                        switch ( matAction ) {
                            case MailActionType.matReply:
                                rdMailResult = rdMail.Reply();
                                break;
                            case MailActionType.matReplyAll:
                                rdMailResult = rdMail.ReplyAll();
                                break;
                            case MailActionType.matForward:
                                rdMailResult = rdMail.Forward();
                                break;
                        }
                        if ( rdMailResult != null ) {
                            if ( rdMailResult.Account == null )
                                rdMailResult.Account = null;
                            if ( syncParams != string.Empty ) {
                                IRDOUserProperty prop=rdMailResult.UserProperties.Add("KingSyncParams",rdoUserPropertyType.olText,false,1);
                                try {
                                    if ( prop != null )
                                        prop.Value = syncParams;
                                }
                                finally {
                                    if ( prop!=null )
                                        Marshal.ReleaseComObject(prop);
                                }
                            }
                            // Saving gives the new mail an EntryID, which is needed to reopen it
                            // through the Outlook object model and Display it without blocking.
                            rdMailResult.Save();
                            aMail = OutlookApp.Session.GetItemFromID(rdMailResult.EntryID, Type.Missing) as Outlook.MailItem;
                            aMail.Display(false);
                        }
                    }
                    else
                        err = "E-mail niet gevonden";
                }
                catch (Exception e) {
                    err = e.Message;
                }
                finally {
                    if ( rdMail != null )
                        Marshal.ReleaseComObject(rdMail);
                    if ( rdMailResult != null )
                        Marshal.ReleaseComObject(rdMailResult);
                    if ( aMail != null )
                        Marshal.ReleaseComObject(aMail);

                    // Once a session exists, King is answered on success and failure alike, with
                    // "1" or "0" and the error text.
                    string resp = "1";
                    if ( err != "" )
                        resp = "0";
                    // The reply key is EntryId and FromFileName, with '|' for ',' as King sent it, joined
                    // without a separator, since one of them is normally empty; then "1" or "0" and
                    // the error text.
                    msg.sendCopyDataMessage(AddinModule.olcRespondMailActie, EntryId + FromFileName.Replace(",", "|") + "," + resp + "," + err, 0);
                }
            }
        } //performMailAction


        /// <summary>
        /// Returns true as soon as any item is in King, releasing each item it visits. An empty
        /// selection gives false.
        /// </summary>
        public bool selectionHasItemsInKing(Outlook.Selection selection) {
            bool result = false;
            foreach ( object currentItem in selection ) {
                result = itemInKing(currentItem);
                if ( currentItem != null )
                    Marshal.ReleaseComObject(currentItem);
                if ( result )
                    break;      // break from loop
            }
            return result;
        } //selectionHasItemsInKing


        /// <summary>
        /// Reads Class by late binding, so any item type can be passed, and only mails are
        /// inspected. The result is true only when "In King" is exactly "Ja"; a mail that
        /// setAdresProps has marked "Sync" does not count. Errors are logged and give false.
        /// </summary>
        public bool itemInKing(object currentItem) {
            bool result = false;
            var itemClass = Convert.ToUInt32(currentItem.GetType().InvokeMember("Class", BindingFlags.GetProperty, null, currentItem, null));
            if ( itemClass == (int) Outlook.OlObjectClass.olMail ) {
                try {
                    Outlook._MailItem aMail = currentItem as Outlook._MailItem;
                    Outlook.UserProperty kingProp = null;
                    try {
                        kingProp = aMail.UserProperties.Find("In King");
                        if ( kingProp != null ) {
                            if ( (string) kingProp.Value == "Ja" ) {
                                result = true;
                            }
                        }
                    }
                    finally {
                        if ( kingProp != null )
                            Marshal.ReleaseComObject(kingProp);
                    }
                }
                catch (Exception e) {
                    ExceptionHelper.logException(kingAppDataPath, "hasitems", e);
                }
            }

            return result;
        } //itemInKing


        /// <summary>
        /// Tags every selected mail and sends their list to King. Folder settings are read from the
        /// registry by the current folder's EntryID. A button click with an empty admin code or
        /// archive kind only shows a message, while drop and message-box requests skip that check.
        /// </summary>
        public void sendSelection(SelMsgType smType, string DragIdent="") {
            string res = "";
            string adminCode = "";
            string archiefSoort = "";
            int emailSoort = -1;
            bool syncFolder = false;
            string folderId = "";
            string folderName = "";
            bool skipInKing = false;
            bool kingLokaal = false;
            bool doIt = false;

            RDOSession session = null;
            if ( createRdSession(ref session) ) {
                Outlook.Explorer exp = null;
                Outlook.Selection selection = null;

                try {
                    exp = OutlookApp.ActiveExplorer();
                    selection = exp.Selection;
                    folderId = exp.CurrentFolder.EntryID;
                    folderName = exp.CurrentFolder.Name;

                    RegHelper.readFolder(folderId, ref adminCode, ref archiefSoort, ref emailSoort, ref syncFolder);

                    if (smType == SelMsgType.smtBtnClick && ( adminCode == "" || archiefSoort == "" )) {
                        KingMeldingen.meldFolderSettingsLeeg();
                    }
                    else {
                        // When King is not running the user decides: a sync folder continues on
                        // confirmation, and any other folder may be turned into a sync folder in
                        // the registry. Declining returns at once, and the finally still releases
                        // the COM objects. doIt set to true means the mails are tagged but not
                        // sent.
                        kingLokaal = msg.kingActief();
                        if ( !kingLokaal ) {
                            if ( syncFolder ) {
                                if ( KingMeldingen.meldKingNietActiefDoorgaan() )
                                    doIt = true;
                                else
                                    return;
                            }
                            else {
                                if ( KingMeldingen.meldKingNietActiefVraagSyncFolderDoorgaan() ) {
                                    syncFolder = true;
                                    doIt = true;
                                    RegHelper.writeFolder(folderName, folderId, adminCode, archiefSoort, emailSoort, syncFolder);
                                }
                                else
                                    return;
                            }
                        }
                        // Asked only when at least one selected mail is already marked "Ja". A
                        // true answer makes setAdresProps report those mails as skipped.
                        if ( selectionHasItemsInKing(selection) )
                            skipInKing= KingMeldingen.meldItemsAlInKingNogmaalsSturen();

                        foreach ( object oItem in selection ) {
                            // Each mail adds one CRLF-terminated line, and skipped items add
                            // nothing.
                            res += processItem(session, oItem, doIt, skipInKing, emailSoort, archiefSoort);
                        }
                    }

                    // Sends only while King is running (doIt false) and something was collected.
                    if ( !doIt && res != "" ) {
                        switch ( smType ) {
                            case SelMsgType.smtMsgBox:
                                break;
                            case SelMsgType.smtBtnClick:
                                // Outlook security warnings are off while King handles the
                                // message. A send result of 0 switches them back on at once;
                                // otherwise they stay off until enableOOMS is called.
                                SecurityManager.DisableOOMWarnings = true;
                                if ( msg.sendCopyDataMessage(AddinModule.olcMsgToKingClick, adminCode + "," + res, 0) == 0 )
                                    SecurityManager.DisableOOMWarnings = false;
                                break;
                            case SelMsgType.smtDropReq:
                                SecurityManager.DisableOOMWarnings = true;
                                if ( msg.sendCopyDataMessage(AddinModule.olcRespondSelectie, DragIdent + "," + res, 0) == 0 )
                                    SecurityManager.DisableOOMWarnings = false;
                                break;
                        }
                    }
                }
                catch (Exception e) {
                    ExceptionHelper.logException(kingAppDataPath, "SendSelectie", e);
                }
                finally {
                    if ( session != null )
                        Marshal.ReleaseComObject(session);
                    if ( exp != null )
                        Marshal.ReleaseComObject(exp);
                    if ( selection != null )
                        Marshal.ReleaseComObject(selection);   
                }

            }
        } //sendSelection

        /// <summary>
        /// Tags one mail and returns its line for King, "emailSoort,archiefSoort,entryId" plus
        /// CRLF; for example 1, "A" and "00AB" give "1,A,00AB\r\n". Non-mail items and mails that
        /// setAdresProps rejects give an empty string. The item passed in is released here.
        /// </summary>
        public string processItem(RDOSession session, object oItem, bool markForSync, bool skipInKing, int emailSoort, string archiefSoort) {
            string res = "";
            var itemClass = Convert.ToUInt32(oItem.GetType().InvokeMember("Class", BindingFlags.GetProperty, null, oItem, null));
            if ( itemClass == (int) Outlook.OlObjectClass.olMail ) {
                Outlook._MailItem aMail = oItem as Outlook._MailItem;
                try {
                    string entryId = aMail.EntryID;
                    if ( setAdresProps(session, aMail, skipInKing) )
                        res = Convert.ToString(emailSoort) + "," + archiefSoort + "," + entryId + (char) 13 + (char) 10;
                }
                finally {
                    if ( aMail != null )
                        Marshal.ReleaseComObject(aMail);
                }
            }
            return res;
        } //processItem


        /// <summary>
        /// Builds sender and recipient text from the RDO copy of a mail and stores it, together
        /// with "In King" = "Sync", as user properties. The result is true when the mail had no "In
        /// King" property or skipInKing is false; an existing property with skipInKing true gives
        /// false. The tagging runs in a finally, so address errors still leave whatever text was
        /// gathered, while the exception itself is logged by the outer catch.
        /// </summary>
        public bool setAdresProps(RDOSession rdSession, Outlook._MailItem aMail, bool skipInKing) {
            string aEntryID = "";
            string senderData = "";
            string _SenderAdres = "";
            string recipientAdres = "";
            string _RecipientData = "";
            bool result = false;


            RDOMail rdMail = null;
            try {
                aEntryID = aMail.EntryID;
                if ( getRDOMail(rdSession, ref rdMail, aEntryID,"") ) {
                    try {
                        // For an Exchange sender the SMTP address is preferred. An empty address,
                        // or a legacy Exchange address containing "/cn=", is replaced by the
                        // "onbekend Exchange" text.
                        if ( rdMail.SenderEmailType == "EX" ) {
                            try {
                                _SenderAdres = rdMail.Sender.SMTPAddress;
                                if ( String.IsNullOrEmpty(_SenderAdres) ) {
                                    _SenderAdres = rdMail.SenderEmailAddress;
                                    if ( _SenderAdres == "" || _SenderAdres.Contains("/cn=") )
                                        _SenderAdres = "onbekend Exchange";
                                }
                                // senderData has the form "Name [address]".
                                senderData = rdMail.Sender.Name + " [" + _SenderAdres + "]";
                            }
                            catch {
                                _SenderAdres = "onbekend Exchange";
                                senderData = rdMail.SenderName + " [" + _SenderAdres + "]";
                            }
                        }
                        else {
                            // For non-Exchange senders, a mail sent on behalf of someone else
                            // gives "Sender [a] namens Other [b]", with the on-behalf-of address
                            // kept as the sender address.
                            if ( rdMail.SenderEmailAddress == rdMail.SentOnBehalfOfEmailAddress && rdMail.SenderName == rdMail.SentOnBehalfOfName ) {
                                _SenderAdres = rdMail.SenderEmailAddress;
                                if ( String.IsNullOrEmpty(_SenderAdres) ) {
                                    if ( rdMail.Sender != null )
                                        if ( rdMail.Sender.SMTPAddress != "" )
                                            _SenderAdres = rdMail.Sender.SMTPAddress;
                                }
                                senderData = rdMail.SenderName + " [" + _SenderAdres + "]";
                            }
                            else {
                                _SenderAdres = rdMail.SentOnBehalfOfEmailAddress;
                                senderData = rdMail.SenderName + " [" + rdMail.SenderEmailAddress + "] namens " + rdMail.SentOnBehalfOfName + " [" + rdMail.SentOnBehalfOfEmailAddress + "]";
                            }
                        }

                        RDORecipients recipients = rdMail.Recipients;
                        try {
                            _RecipientData = "";
                            recipientAdres = "";
                            string delim1;
                            // The closing delimiter is chosen once. With two or more recipients
                            // every To entry, the last one included, ends in "]; ", so To
                            // recipients A and B give "A [a]; B [b]; ". With one recipient it is
                            // just "]".
                            if ( recipients.Count > 1 )
                                delim1 = "]; ";
                            else
                                delim1 = "]";
                            for ( int i = 1; i <= recipients.Count; i++ ) {
                                RDORecipient recipient = recipients.Item(i);
                                try {
                                    string recName = "";
                                    string _RecipientAdres = "";
                                    if ( recipient.AddressEntry == null ) {
                                        _RecipientAdres = recipient.Address;
                                        recName = recipient.Name;
                                    }
                                    else {
                                        try {
                                            _RecipientAdres = recipient.AddressEntry.SMTPAddress;
                                            if ( recipient.AddressEntry.Type == "EX" && _RecipientAdres.Contains("/cn=") )
                                                _RecipientAdres = "onbekend Exchange";
                                        }
                                        catch {
                                            _RecipientAdres = "onbekend Exchange";
                                        }
                                        recName = recipient.Name;
                                    }
                                    // recipientAdres lists every recipient type, one address per
                                    // CRLF line, while _RecipientData holds only the To
                                    // recipients.
                                    recipientAdres += _RecipientAdres + (char) 13 + (char) 10;
                                    if ( recipient.Type == (int) Outlook.OlMailRecipientType.olTo ) {
                                        _RecipientData += recName + " [" + _RecipientAdres + delim1;
                                    }
                                }
                                finally {
                                    if ( recipient != null )
                                        Marshal.ReleaseComObject(recipient);
                                }
                            }
                        }
                        finally{
                            if ( recipients != null )
                                Marshal.ReleaseComObject(recipients);
                        }
                    }
                    finally {
	                    // "In King" is added with AddToFolderFields true, so the folder's view
	                    // column added by columnKingAdd can show it. "Sync" marks a mail as sent
	                    // by the add-in, as opposed to "Ja", which itemInKing tests for.
	                    Outlook.UserProperty p = null;
						p = aMail.UserProperties.Find("In King");
						result = (p == null) || !skipInKing;
						if ( p == null ) {
							p = aMail.UserProperties.Add("In King", Outlook.OlUserPropertyType.olText, true, 1);
							p.Value="Sync";
						}
						else {
							if ( !skipInKing )
								p.Value="Sync";
						}
                        addSetUserTextProp(aMail,"KingSenderData",senderData);
                        addSetUserTextProp(aMail,"KingSenderAdres",_SenderAdres);
                        addSetUserTextProp(aMail,"KingRecipientData",_RecipientData);
                        addSetUserTextProp(aMail,"KingRecipientAdres",recipientAdres);
						// One Save stores all five properties at once.
						aMail.Save();
                        if ( p != null )
                            Marshal.ReleaseComObject(p);
                        if ( rdMail != null )
                            Marshal.ReleaseComObject(rdMail);
                    }
                }
            }
            catch (Exception e) {
                ExceptionHelper.logException(kingAppDataPath, "setProps", e);
            }

            return result;
        } //setAdresProps


        /// <summary>
        /// Applies the same folder-settings and King-running questions as sendSelection, but
        /// returns the outcome. Declining the question gives false, and continuing without King
        /// sets markForSync, after writing the folder back as a sync folder if needed.
        /// </summary>
        private bool preChecksOK(Outlook.MAPIFolder folder, ref string adminCode, ref string archiefSoort, ref int emailInUit, ref bool syncFolder, ref bool markForSync, ref bool skipInKing) {
            bool result = true;

            RegHelper.readFolder(folder.EntryID, ref adminCode, ref archiefSoort, ref emailInUit, ref syncFolder);

            if ( adminCode == "" || archiefSoort == ""  ) {
                KingMeldingen.meldFolderSettingsLeeg();
            }
            else {
                bool kingLokaal = msg.kingActief();
                if ( !kingLokaal ) {
                    if ( syncFolder ) {
                        if ( KingMeldingen.meldKingNietActiefDoorgaan() )
                            markForSync = true;
                        else
                            result = false;
                    }
                    else {
                        if ( KingMeldingen.meldKingNietActiefVraagSyncFolderDoorgaan() ) {
                            syncFolder = true;
                            markForSync = true;
                            RegHelper.writeFolder(folder.Name, folder.EntryID, adminCode, archiefSoort, emailInUit, syncFolder);
                        }
                        else
                            result = false;
                    }
                }
            }

            return result;
        } //preChecksOK


        /// <summary>
        /// Public counterparts of the warning switch, used after a send to King.
        /// </summary>
        public void enableOOMS() {
            SecurityManager.DisableOOMWarnings = false;
        } //enableOOMS

        public void disableOOMS() {
            SecurityManager.DisableOOMWarnings = true;
        }//disableOOMS

        /// <summary>
        /// Reports a sent mail to King with its sync parameters and EntryID. It does so only while
        /// King is running, and warnings stay off until enableOOMS is called.
        /// </summary>
        public void outlookMailSent(Outlook._MailItem aMail, string kingSyncParams) {
            bool kingLokaal = msg.kingActief();
            if (kingLokaal) {
				SecurityManager.DisableOOMWarnings = true;
				msg.sendCopyDataMessage(AddinModule.olcSentMsgToKing, kingSyncParams + "," + aMail.EntryID, 0);
            }
        }  //outlookMailSent

        /// <summary>
        /// Runs a sync through SyncHelper only while King is running. When doSync returns true, the
        /// summary or the "no sync data" message is shown, depending on whether any mails were
        /// listed.
        /// </summary>
        private void performSync() {
            bool kingLokaal = msg.kingActief();
            if (kingLokaal) {
                string TeSyncMails = "";
                string CallBackMessage = "";
                bool ToonProbleemFolders = RegHelper.readToonProbleemFolders();
                SyncHelper sync=new SyncHelper(this);
                try {
                    if  (sync.doSync(ref TeSyncMails,ref CallBackMessage))
                    {
                        if (TeSyncMails != "")
                            KingMeldingen.meldSyncSummary(TeSyncMails, ToonProbleemFolders, CallBackMessage);
                        else
                            KingMeldingen.meldSyncGeenSyncData(ToonProbleemFolders, CallBackMessage);
                    }
                }
                finally {
                    sync=null;
                }
            }
            else {
                KingMeldingen.meldSyncKingNietActief();
            }
        } // performSync

        /// <summary>
        /// Sends a single open mail to King. Its parent folder supplies the registry settings, and
        /// the folder checks match sendSelection.
        /// </summary>
        private void singleItemClick(object mailItem) {
            Outlook._MailItem aMail = mailItem as Outlook._MailItem;

            // A mail's Parent is the folder that holds it, which is released in the outer finally.
            Outlook.MAPIFolder folder = aMail.Parent as Outlook.MAPIFolder;
            string aEntryID = aMail.EntryID;
            string adminCode = "";
            string archiefSoort = "";
            int emailSoort = -1;
            bool markForSync = false;
            bool kingLokaal = false;
            bool syncFolder = false;
		    bool checksOk = true;

		    // check of alle properties ingevuld zijn
            RegHelper.readFolder(folder.EntryID, ref adminCode, ref archiefSoort, ref emailSoort, ref syncFolder);

            try {
                if ( adminCode == "" || archiefSoort == "" ) {
                    checksOk = false;
                    KingMeldingen.meldFolderSettingsLeeg();
                }
                else {
				    // Als ze ingevuld zijn dan of king lokaal is of sync folder en anders wel of niet doorgaan
                    kingLokaal = msg.kingActief();
                    if ( !kingLokaal ) {
                        if (syncFolder ) {
                            if ( KingMeldingen.meldKingNietActiefDoorgaan() )
                                markForSync = true;
                            else
                                checksOk = false;
                        }
                        else {
                            if ( KingMeldingen.meldKingNietActiefVraagSyncFolderDoorgaan() ) {
                                syncFolder = true;
                                markForSync = true;
                                RegHelper.writeFolder(folder.Name, folder.EntryID, adminCode, archiefSoort, emailSoort, syncFolder);
                            }
                            else
                                checksOk = false;
                        }
                    }
                }

			    // als niet alle folder properties ingevuld zijn of niet doorgaan dan er verder niet naar kijken
	            if ( checksOk ) {
				    RDOSession session = null;
                    try {
                        if ( createRdSession(ref session) ) {
						    // The original reference is released and the mail is reopened by
						    // EntryID through Outlook's namespace. The new reference is released
						    // in the outer finally.
						    if ( aMail!=null )
							    Marshal.ReleaseComObject(aMail);
						    Outlook.NameSpace oNameSpace = OutlookApp.Session;
                            try {
							    aMail = oNameSpace.GetItemFromID(aEntryID, System.Reflection.Missing.Value) as Outlook._MailItem;
							    // As in sendSelection, a true answer to
							    // meldItemsAlInKingNogmaalsSturen means skip, so an already-sent
							    // mail is left alone when the user chooses that. Otherwise
							    // processItem runs with skipInKing false, so the properties are
							    // always refreshed.
							    if ( !(itemInKing(aMail) && KingMeldingen.meldItemsAlInKingNogmaalsSturen()) ) {
								    string res = processItem(session, aMail, markForSync, false, emailSoort, archiefSoort);
								    // As for a selection, the mail goes to King only while King is running. Warnings
								    // are turned off for King and back on when the send returns 0.
								    if ( kingLokaal ) {
									    disableOOMS();
									    if ( msg.sendCopyDataMessage(AddinModule.olcMsgToKingClick, adminCode + "," + res, 0) == 0 )
										    enableOOMS();
								    }
							    }

                            }
                            finally { 
						        if ( oNameSpace != null )
							        Marshal.ReleaseComObject(oNameSpace);
                            }
                        }
                    }
                    finally {
                        if ( session != null )
                            Marshal.ReleaseComObject(session);
                    }
                }
            }
            finally {
                if ( folder != null )
                    Marshal.ReleaseComObject(folder);
                if ( aMail != null )
                    Marshal.ReleaseComObject(aMail);
            }
        } //singleItemClick

		/// <summary>
		/// Any failure, for example having no active explorer, counts as no view.
		/// </summary>
		private bool explorerHasView() {
			bool result = false;
			try {
				result = (OutlookApp.ActiveExplorer().CurrentView as Outlook.View) != null;
			}
			catch { }
			return result;
		} //explorerHasView

		/// <summary>
		/// Parses the current view's XML and looks, among the root's column elements, for a heading
		/// with the text "In King".
		/// </summary>
		private bool columnKingExists() {
			bool result = false;
			Outlook.View v = null;
			if ( explorerHasView() )
				v = OutlookApp.ActiveExplorer().CurrentView as Outlook.View;
			else
				return false;

			// list columns 
			var xmldoc = new XmlDocument();
			XmlNodeList columns = null;

			xmldoc.LoadXml(v.XML);
			columns = xmldoc.DocumentElement.SelectNodes("column");
			foreach ( XmlNode column in columns ) {
				var headings = column.SelectNodes("heading");
				foreach ( XmlNode heading in headings ) {
					if ( heading.InnerXml == "In King" ) {
						result = true;
						break;
					}
				}
				if ( result )
					break;
			}

			if ( v != null )
				Marshal.ReleaseComObject(v);
			return result;
		} //columnKingExists

        /// <summary>
        /// Adds an "In King" column after the last existing column of the current view and saves
        /// the view.
        /// </summary>
        private void columnKingAdd() {
            Outlook.View v = OutlookApp.ActiveExplorer().CurrentView as Outlook.View;

            // list columns 
            var xmldoc = new XmlDocument();

            XmlNode addColumn = xmldoc.CreateElement("column");
            XmlElement addColumnElement = null;

            // <heading>In King</heading>
            addColumnElement = xmldoc.CreateElement("heading");
            addColumnElement.InnerText = "In King";
            addColumn.AppendChild(addColumnElement);

            // <prop> -- URN of property to display
            // DASL string: http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/In%20King
            addColumnElement = xmldoc.CreateElement("prop");
            // The DASL name points at the "In King" user property that setAdresProps creates; the
            // space in the name is written as %20.
            addColumnElement.InnerText = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/In%20King";
            addColumn.AppendChild(addColumnElement);

            // <type>string</type> -- Data type of property to be displayed
            addColumnElement = xmldoc.CreateElement("type");
            addColumnElement.InnerText = "string";
            addColumn.AppendChild(addColumnElement);

            // <width>48</width> -- width of column as displayed
            addColumnElement = xmldoc.CreateElement("width");
            addColumnElement.InnerText = "48";
            addColumn.AppendChild(addColumnElement);

            // <style> -- CSS style used to render the column
            addColumnElement = xmldoc.CreateElement("style");
            addColumnElement.InnerText = "padding-left:3px;;text-align:center";
            addColumn.AppendChild(addColumnElement);

            // The new column nodes were created by this same XmlDocument, and LoadXml keeps that
            // owner, so they can still be inserted after the view XML has been loaded.
            xmldoc.LoadXml(v.XML);
            // find "after" element for insert
            XmlNodeList columns = xmldoc.DocumentElement.ChildNodes;
            XmlNode afterColumn = null;
            foreach ( XmlNode column in columns ) {
                if ( column.Name == "column" )
                    afterColumn = column;
            }
            // column will be inserted after "afterColumn"
            xmldoc.DocumentElement.InsertAfter(addColumn, afterColumn);
            // Save the new view definition.
            v.XML = xmldoc.InnerXml;
            // Save the view.
            v.Save();

            if ( v != null )
                Marshal.ReleaseComObject(v);
        } //columnKingAdd

        /// <summary>
        /// Removes the first column headed "In King" and saves the view only when such a column was
        /// found.
        /// </summary>
        private void columnKingDelete(){
            Outlook.View v = OutlookApp.ActiveExplorer().CurrentView as Outlook.View;

            // list columns 
            var xmldoc = new XmlDocument();

            xmldoc.LoadXml(v.XML);
            // find the column to delete
            XmlNodeList columns = xmldoc.DocumentElement.ChildNodes;
            XmlNode columnDel = null;
            foreach ( XmlNode column in columns ) {
                if ( column.Name == "column" ) {
                    foreach ( XmlNode child in column.ChildNodes ) {
                        if ( child.Name == "heading" && child.InnerText == "In King" ) {
                            columnDel = column;
                            break;
                        }
                    }
                }
                if ( columnDel != null )
                    break;
            }

            if ( columnDel != null ) {
                // column will be deleted
                xmldoc.DocumentElement.RemoveChild(columnDel);
                // Save the new view definition.
                v.XML = xmldoc.InnerXml;
                // Save the view.
                v.Save();
            }

            if ( v != null )
                Marshal.ReleaseComObject(v);
        } // columnKingDelete

        /// <summary>
        /// Toggles the column and sets the menu item's pressed state to match.
        /// </summary>
        private void ContextMenuItemToggleKingKolom_Click(object sender) {
            if ( columnKingExists() ) {
                columnKingDelete();
                ContextMenuItemToggleKingKolom.State = ADXMsoButtonState.adxMsoButtonUp;
            }
            else {
                columnKingAdd();
                ContextMenuItemToggleKingKolom.State = ADXMsoButtonState.adxMsoButtonDown;
            }
        } // ContextMenuItemToggleKingKolom_Click

        /// <summary>
        /// Strips all six King properties from every mail in the current folder. Each removeProp
        /// call saves the mail, so one mail is saved up to seven times.
        /// </summary>
        private void removeAllKingPropsFromFolderMail() {
            Outlook.Explorer exp = OutlookApp.ActiveExplorer();
            Outlook.MAPIFolder folder = exp.CurrentFolder;
            try {
                foreach ( object oItem in folder.Items ) {
                    var itemClass = Convert.ToUInt32(oItem.GetType().InvokeMember("Class", BindingFlags.GetProperty, null, oItem, null));
                    if ( itemClass == (int) Outlook.OlObjectClass.olMail ) {
                        Outlook._MailItem aMail = null;
                        try {
                            aMail = oItem as Outlook._MailItem;
                            // saves itself
                            removeProp(aMail, "In King");
                            removeProp(aMail, "KingSenderData");
                            removeProp(aMail, "KingSenderAdres");
                            removeProp(aMail, "KingRecipientData");
                            removeProp(aMail, "KingRecipientAdres");
                            removeProp(aMail, "KingSyncParams");
                            aMail.Save();
                        }
                        finally {
                            Marshal.ReleaseComObject(aMail);
                        }
                    }
                }
            }
            finally {
                Marshal.ReleaseComObject(exp);
                Marshal.ReleaseComObject(folder);
            }
        }

        /// <summary>
        /// Before a mail leaves, any KingSyncParams set by performMailAction is handed with the
        /// subject and body to SentHelper and deleted from the item. "In King" is then removed, and
        /// that removal saves the mail.
        /// </summary>
        private void olEvents_ItemSend(object sender, ADXOlItemSendEventArgs e) {
            Outlook.UserProperty p=null;
            var itemClass = Convert.ToUInt32(e.Item.GetType().InvokeMember("Class", BindingFlags.GetProperty, null, e.Item, null));
            if ( itemClass == (int) Outlook.OlObjectClass.olMail ) {
                Outlook._MailItem aMail = e.Item as Outlook._MailItem;
                try {
                    p = aMail.UserProperties.Find("KingSyncParams");
                    if ( p != null ) {
                        SentHelper.addMail(aMail.Subject,aMail.Body,Convert.ToString(p.Value));
                        p.Delete();
                    }
                    removeProp(aMail, "In King");
                }
	            finally {
		            if ( p != null )
			            Marshal.ReleaseComObject(p);
		            if ( aMail != null )
			            Marshal.ReleaseComObject(aMail);
	            }
            }
        } // olEvents_ItemSend

        /// <summary>
        /// Updates the column toggle's pressed state to match the current view each time an item
        /// context menu opens.
        /// </summary>
        private void olEvents_ItemContextMenuDisplay(object sender, object commandBar, object target) {
			if ( columnKingExists() )
				ContextMenuItemToggleKingKolom.State = ADXMsoButtonState.adxMsoButtonDown;
			else
            ContextMenuItemToggleKingKolom.State = ADXMsoButtonState.adxMsoButtonUp;
        } //olEvents_ItemContextMenuDisplay
    }
}

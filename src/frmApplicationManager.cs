/*
 * A Windows Forms dialog that lists the registered application definitions in one tree and, for
 * the selected application, the links it takes part in as source or target in a second tree.
 * Activating an application fills the link tree. Activating a link copies its options into check
 * boxes and radio buttons, whose change handlers write straight back onto the link unless
 * BusyLoading marks that fill. Right-click menus, offered only to a logged-in admin, open or
 * delete applications and create or delete links. NewLink walks a chain of selection dialogs and
 * prompts, then builds the link definition and saves it in both applications' sessions. The
 * constructor only lays out and colours the form while reload fills the application tree; OK
 * reinitialises contexts and, for an admin, can synchronise the attached tables and save, while
 * Cancel just closes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;
using ApplicationSupport;
using DBGUI;
using DBGUI.Properties;
using StructureView;

namespace NexusSpace
{
    public class frmApplicationManager : ApplicationSupport.Form
    {
        #region Designer Generated Code

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, and then only when it is
        /// not null. The base call runs in both cases, so the Form's own cleanup is always reached.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates and positions every control and wires each event handler used below. The None
        /// radio button of both duplication groups starts checked. The source options group sits
        /// above the target options group, both to the right of tvLinks inside grpLinks. Layout is
        /// suspended while controls are added and resumed at the end, so the nested group boxes lay
        /// out once.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmApplicationManager));
            this.grpMain = new System.Windows.Forms.GroupBox();
            this.tvApplications = new StructureView.StructureViewCtrl();
            this.grpLinks = new System.Windows.Forms.GroupBox();
            this.txtTargetLinkName = new ApplicationSupport.TransparentTextBox();
            this.txtSourceLinkName = new ApplicationSupport.TransparentTextBox();
            this.bttnTargetCaption = new ApplicationSupport.ClickButton();
            this.bttnSourceCaption = new ApplicationSupport.ClickButton();
            this.grpTargetOptions = new System.Windows.Forms.GroupBox();
            this.chkTargetFV = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbTargetDuplicate = new System.Windows.Forms.RadioButton();
            this.rbTargetKeep = new System.Windows.Forms.RadioButton();
            this.rbTargetNone = new System.Windows.Forms.RadioButton();
            this.chkTargetLivesFromSource = new System.Windows.Forms.CheckBox();
            this.chkTargetMultiresult = new System.Windows.Forms.CheckBox();
            this.chkTargetMandatory = new System.Windows.Forms.CheckBox();
            this.grpSourceOptions = new System.Windows.Forms.GroupBox();
            this.chkSourceFV = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.rbSourceDuplicate = new System.Windows.Forms.RadioButton();
            this.rbSourceKeep = new System.Windows.Forms.RadioButton();
            this.rbSourceNone = new System.Windows.Forms.RadioButton();
            this.chkSourceLivesFromTarget = new System.Windows.Forms.CheckBox();
            this.chkSourceMultiresult = new System.Windows.Forms.CheckBox();
            this.chkSourceMandatory = new System.Windows.Forms.CheckBox();
            this.tvLinks = new StructureView.StructureViewCtrl();
            this.lblTargetName = new System.Windows.Forms.Label();
            this.lblSourceName = new System.Windows.Forms.Label();
            this.bttnCancel = new ApplicationSupport.ClickButton();
            this.bttnOK = new ApplicationSupport.ClickButton();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.lblToolTip = new System.Windows.Forms.Label();
            this.bttnUsers = new ApplicationSupport.ClickButton();
            this.grpMain.SuspendLayout();
            this.grpLinks.SuspendLayout();
            this.grpTargetOptions.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.grpSourceOptions.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpMain
            // 
            this.grpMain.Controls.Add(this.tvApplications);
            this.grpMain.Controls.Add(this.grpLinks);
            this.grpMain.Location = new System.Drawing.Point(16, 15);
            this.grpMain.Margin = new System.Windows.Forms.Padding(4);
            this.grpMain.Name = "grpMain";
            this.grpMain.Padding = new System.Windows.Forms.Padding(4);
            this.grpMain.Size = new System.Drawing.Size(1355, 596);
            this.grpMain.TabIndex = 1;
            this.grpMain.TabStop = false;
            this.grpMain.Text = "Applications";
            // 
            // tvApplications
            // 
            this.tvApplications.BackColor = System.Drawing.SystemColors.Control;
            this.tvApplications.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tvApplications.Indent = 16;
            this.tvApplications.Location = new System.Drawing.Point(8, 23);
            this.tvApplications.Margin = new System.Windows.Forms.Padding(4);
            this.tvApplications.Name = "tvApplications";
            this.tvApplications.NodeFont = new System.Drawing.Font("Arial", 10F);
            this.tvApplications.RowHeight = 16;
            this.tvApplications.RowSpacing = 2;
            this.tvApplications.Size = new System.Drawing.Size(431, 565);
            this.tvApplications.TabIndex = 0;
            this.tvApplications.IconStateChangeEvent += new StructureView.IconStateChanged(this.tvApplications_IconStateChangeEvent);
            this.tvApplications.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvApplications_MouseUp);
            this.tvApplications.NodeActivateEvent += new StructureView.NodeActivated(this.tvApplications_NodeActivateEvent);
            // 
            // grpLinks
            // 
            this.grpLinks.Controls.Add(this.txtTargetLinkName);
            this.grpLinks.Controls.Add(this.txtSourceLinkName);
            this.grpLinks.Controls.Add(this.bttnTargetCaption);
            this.grpLinks.Controls.Add(this.bttnSourceCaption);
            this.grpLinks.Controls.Add(this.grpTargetOptions);
            this.grpLinks.Controls.Add(this.grpSourceOptions);
            this.grpLinks.Controls.Add(this.tvLinks);
            this.grpLinks.Controls.Add(this.lblTargetName);
            this.grpLinks.Controls.Add(this.lblSourceName);
            this.grpLinks.Location = new System.Drawing.Point(447, 23);
            this.grpLinks.Margin = new System.Windows.Forms.Padding(4);
            this.grpLinks.Name = "grpLinks";
            this.grpLinks.Padding = new System.Windows.Forms.Padding(4);
            this.grpLinks.Size = new System.Drawing.Size(900, 565);
            this.grpLinks.TabIndex = 1;
            this.grpLinks.TabStop = false;
            this.grpLinks.Text = "Links";
            // 
            // txtTargetLinkName
            // 
            this.txtTargetLinkName.BackColor = System.Drawing.SystemColors.Window;
            this.txtTargetLinkName.Location = new System.Drawing.Point(673, 42);
            this.txtTargetLinkName.Margin = new System.Windows.Forms.Padding(4);
            this.txtTargetLinkName.Name = "txtTargetLinkName";
            this.txtTargetLinkName.ReadOnly = true;
            this.txtTargetLinkName.Size = new System.Drawing.Size(209, 22);
            this.txtTargetLinkName.TabIndex = 84;
            // 
            // txtSourceLinkName
            // 
            this.txtSourceLinkName.BackColor = System.Drawing.SystemColors.Window;
            this.txtSourceLinkName.Location = new System.Drawing.Point(455, 42);
            this.txtSourceLinkName.Margin = new System.Windows.Forms.Padding(4);
            this.txtSourceLinkName.Name = "txtSourceLinkName";
            this.txtSourceLinkName.ReadOnly = true;
            this.txtSourceLinkName.Size = new System.Drawing.Size(205, 22);
            this.txtSourceLinkName.TabIndex = 83;
            // 
            // bttnTargetCaption
            // 
            this.bttnTargetCaption.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bttnTargetCaption.BackgroundImage")));
            this.bttnTargetCaption.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bttnTargetCaption.FlatAppearance.BorderSize = 0;
            this.bttnTargetCaption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bttnTargetCaption.Location = new System.Drawing.Point(673, 18);
            this.bttnTargetCaption.Margin = new System.Windows.Forms.Padding(4);
            this.bttnTargetCaption.Name = "bttnTargetCaption";
            this.bttnTargetCaption.Size = new System.Drawing.Size(24, 22);
            this.bttnTargetCaption.TabIndex = 88;
            this.bttnTargetCaption.Click += new System.EventHandler(this.bttnTargetCaption_Click);
            // 
            // bttnSourceCaption
            // 
            this.bttnSourceCaption.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bttnSourceCaption.BackgroundImage")));
            this.bttnSourceCaption.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bttnSourceCaption.FlatAppearance.BorderSize = 0;
            this.bttnSourceCaption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bttnSourceCaption.Location = new System.Drawing.Point(455, 18);
            this.bttnSourceCaption.Margin = new System.Windows.Forms.Padding(4);
            this.bttnSourceCaption.Name = "bttnSourceCaption";
            this.bttnSourceCaption.Size = new System.Drawing.Size(24, 22);
            this.bttnSourceCaption.TabIndex = 87;
            this.bttnSourceCaption.Click += new System.EventHandler(this.bttnSourceCaption_Click);
            // 
            // grpTargetOptions
            // 
            this.grpTargetOptions.Controls.Add(this.chkTargetFV);
            this.grpTargetOptions.Controls.Add(this.groupBox3);
            this.grpTargetOptions.Controls.Add(this.chkTargetLivesFromSource);
            this.grpTargetOptions.Controls.Add(this.chkTargetMultiresult);
            this.grpTargetOptions.Controls.Add(this.chkTargetMandatory);
            this.grpTargetOptions.Location = new System.Drawing.Point(447, 315);
            this.grpTargetOptions.Margin = new System.Windows.Forms.Padding(4);
            this.grpTargetOptions.Name = "grpTargetOptions";
            this.grpTargetOptions.Padding = new System.Windows.Forms.Padding(4);
            this.grpTargetOptions.Size = new System.Drawing.Size(445, 234);
            this.grpTargetOptions.TabIndex = 78;
            this.grpTargetOptions.TabStop = false;
            this.grpTargetOptions.Text = "TargetLinkOptions";
            // 
            // chkTargetFV
            // 
            this.chkTargetFV.AutoSize = true;
            this.chkTargetFV.BackColor = System.Drawing.SystemColors.Control;
            this.chkTargetFV.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkTargetFV.Location = new System.Drawing.Point(259, 33);
            this.chkTargetFV.Margin = new System.Windows.Forms.Padding(4);
            this.chkTargetFV.Name = "chkTargetFV";
            this.chkTargetFV.Size = new System.Drawing.Size(162, 21);
            this.chkTargetFV.TabIndex = 82;
            this.chkTargetFV.Text = "Show as FurtherView";
            this.chkTargetFV.UseVisualStyleBackColor = false;
            this.chkTargetFV.CheckedChanged += new System.EventHandler(this.chkTargetFV_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox3.Controls.Add(this.rbTargetDuplicate);
            this.groupBox3.Controls.Add(this.rbTargetKeep);
            this.groupBox3.Controls.Add(this.rbTargetNone);
            this.groupBox3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox3.Location = new System.Drawing.Point(21, 90);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox3.Size = new System.Drawing.Size(304, 50);
            this.groupBox3.TabIndex = 80;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Action when Source is duplicated";
            // 
            // rbTargetDuplicate
            // 
            this.rbTargetDuplicate.AutoSize = true;
            this.rbTargetDuplicate.Location = new System.Drawing.Point(159, 17);
            this.rbTargetDuplicate.Margin = new System.Windows.Forms.Padding(4);
            this.rbTargetDuplicate.Name = "rbTargetDuplicate";
            this.rbTargetDuplicate.Size = new System.Drawing.Size(88, 21);
            this.rbTargetDuplicate.TabIndex = 2;
            this.rbTargetDuplicate.Text = "Duplicate";
            this.rbTargetDuplicate.UseVisualStyleBackColor = true;
            this.rbTargetDuplicate.CheckedChanged += new System.EventHandler(this.rbTargetDuplicate_CheckedChanged);
            // 
            // rbTargetKeep
            // 
            this.rbTargetKeep.AutoSize = true;
            this.rbTargetKeep.Location = new System.Drawing.Point(84, 17);
            this.rbTargetKeep.Margin = new System.Windows.Forms.Padding(4);
            this.rbTargetKeep.Name = "rbTargetKeep";
            this.rbTargetKeep.Size = new System.Drawing.Size(62, 21);
            this.rbTargetKeep.TabIndex = 1;
            this.rbTargetKeep.Text = "Keep";
            this.rbTargetKeep.UseVisualStyleBackColor = true;
            this.rbTargetKeep.CheckedChanged += new System.EventHandler(this.rbTargetKeep_CheckedChanged);
            // 
            // rbTargetNone
            // 
            this.rbTargetNone.AutoSize = true;
            this.rbTargetNone.Checked = true;
            this.rbTargetNone.Location = new System.Drawing.Point(8, 17);
            this.rbTargetNone.Margin = new System.Windows.Forms.Padding(4);
            this.rbTargetNone.Name = "rbTargetNone";
            this.rbTargetNone.Size = new System.Drawing.Size(63, 21);
            this.rbTargetNone.TabIndex = 0;
            this.rbTargetNone.TabStop = true;
            this.rbTargetNone.Text = "None";
            this.rbTargetNone.UseVisualStyleBackColor = true;
            this.rbTargetNone.CheckedChanged += new System.EventHandler(this.rbTargetNone_CheckedChanged);
            // 
            // chkTargetLivesFromSource
            // 
            this.chkTargetLivesFromSource.AutoSize = true;
            this.chkTargetLivesFromSource.BackColor = System.Drawing.SystemColors.Control;
            this.chkTargetLivesFromSource.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkTargetLivesFromSource.Location = new System.Drawing.Point(21, 62);
            this.chkTargetLivesFromSource.Margin = new System.Windows.Forms.Padding(4);
            this.chkTargetLivesFromSource.Name = "chkTargetLivesFromSource";
            this.chkTargetLivesFromSource.Size = new System.Drawing.Size(185, 21);
            this.chkTargetLivesFromSource.TabIndex = 79;
            this.chkTargetLivesFromSource.Text = "Target lives from Source";
            this.chkTargetLivesFromSource.UseVisualStyleBackColor = false;
            this.chkTargetLivesFromSource.CheckedChanged += new System.EventHandler(this.chkTargetLivesFromSource_CheckedChanged);
            // 
            // chkTargetMultiresult
            // 
            this.chkTargetMultiresult.AutoSize = true;
            this.chkTargetMultiresult.BackColor = System.Drawing.SystemColors.Control;
            this.chkTargetMultiresult.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkTargetMultiresult.Location = new System.Drawing.Point(131, 33);
            this.chkTargetMultiresult.Margin = new System.Windows.Forms.Padding(4);
            this.chkTargetMultiresult.Name = "chkTargetMultiresult";
            this.chkTargetMultiresult.Size = new System.Drawing.Size(94, 21);
            this.chkTargetMultiresult.TabIndex = 78;
            this.chkTargetMultiresult.Text = "Multiresult";
            this.chkTargetMultiresult.UseVisualStyleBackColor = false;
            this.chkTargetMultiresult.CheckedChanged += new System.EventHandler(this.chkTargetMultiresult_CheckedChanged);
            // 
            // chkTargetMandatory
            // 
            this.chkTargetMandatory.AutoSize = true;
            this.chkTargetMandatory.BackColor = System.Drawing.SystemColors.Control;
            this.chkTargetMandatory.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkTargetMandatory.Location = new System.Drawing.Point(21, 33);
            this.chkTargetMandatory.Margin = new System.Windows.Forms.Padding(4, 2, 4, 4);
            this.chkTargetMandatory.Name = "chkTargetMandatory";
            this.chkTargetMandatory.Size = new System.Drawing.Size(97, 21);
            this.chkTargetMandatory.TabIndex = 77;
            this.chkTargetMandatory.Text = "Mandatory";
            this.chkTargetMandatory.UseVisualStyleBackColor = false;
            this.chkTargetMandatory.CheckedChanged += new System.EventHandler(this.chkTargetMandatory_CheckedChanged);
            // 
            // grpSourceOptions
            // 
            this.grpSourceOptions.Controls.Add(this.chkSourceFV);
            this.grpSourceOptions.Controls.Add(this.groupBox6);
            this.grpSourceOptions.Controls.Add(this.chkSourceLivesFromTarget);
            this.grpSourceOptions.Controls.Add(this.chkSourceMultiresult);
            this.grpSourceOptions.Controls.Add(this.chkSourceMandatory);
            this.grpSourceOptions.Location = new System.Drawing.Point(447, 74);
            this.grpSourceOptions.Margin = new System.Windows.Forms.Padding(4);
            this.grpSourceOptions.Name = "grpSourceOptions";
            this.grpSourceOptions.Padding = new System.Windows.Forms.Padding(4);
            this.grpSourceOptions.Size = new System.Drawing.Size(445, 234);
            this.grpSourceOptions.TabIndex = 77;
            this.grpSourceOptions.TabStop = false;
            this.grpSourceOptions.Text = "SourceLinkOptions";
            // 
            // chkSourceFV
            // 
            this.chkSourceFV.AutoSize = true;
            this.chkSourceFV.BackColor = System.Drawing.SystemColors.Control;
            this.chkSourceFV.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSourceFV.Location = new System.Drawing.Point(259, 34);
            this.chkSourceFV.Margin = new System.Windows.Forms.Padding(4);
            this.chkSourceFV.Name = "chkSourceFV";
            this.chkSourceFV.Size = new System.Drawing.Size(162, 21);
            this.chkSourceFV.TabIndex = 81;
            this.chkSourceFV.Text = "Show as FurtherView";
            this.chkSourceFV.UseVisualStyleBackColor = false;
            this.chkSourceFV.CheckedChanged += new System.EventHandler(this.chkSourceFV_CheckedChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox6.Controls.Add(this.rbSourceDuplicate);
            this.groupBox6.Controls.Add(this.rbSourceKeep);
            this.groupBox6.Controls.Add(this.rbSourceNone);
            this.groupBox6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox6.Location = new System.Drawing.Point(21, 90);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox6.Size = new System.Drawing.Size(304, 50);
            this.groupBox6.TabIndex = 80;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Action when Target is duplicated";
            // 
            // rbSourceDuplicate
            // 
            this.rbSourceDuplicate.AutoSize = true;
            this.rbSourceDuplicate.Location = new System.Drawing.Point(159, 17);
            this.rbSourceDuplicate.Margin = new System.Windows.Forms.Padding(4);
            this.rbSourceDuplicate.Name = "rbSourceDuplicate";
            this.rbSourceDuplicate.Size = new System.Drawing.Size(88, 21);
            this.rbSourceDuplicate.TabIndex = 2;
            this.rbSourceDuplicate.Text = "Duplicate";
            this.rbSourceDuplicate.UseVisualStyleBackColor = true;
            this.rbSourceDuplicate.CheckedChanged += new System.EventHandler(this.rbSourceDuplicate_CheckedChanged);
            // 
            // rbSourceKeep
            // 
            this.rbSourceKeep.AutoSize = true;
            this.rbSourceKeep.Location = new System.Drawing.Point(84, 17);
            this.rbSourceKeep.Margin = new System.Windows.Forms.Padding(4);
            this.rbSourceKeep.Name = "rbSourceKeep";
            this.rbSourceKeep.Size = new System.Drawing.Size(62, 21);
            this.rbSourceKeep.TabIndex = 1;
            this.rbSourceKeep.Text = "Keep";
            this.rbSourceKeep.UseVisualStyleBackColor = true;
            this.rbSourceKeep.CheckedChanged += new System.EventHandler(this.rbSourceKeep_CheckedChanged);
            // 
            // rbSourceNone
            // 
            this.rbSourceNone.AutoSize = true;
            this.rbSourceNone.Checked = true;
            this.rbSourceNone.Location = new System.Drawing.Point(8, 17);
            this.rbSourceNone.Margin = new System.Windows.Forms.Padding(4);
            this.rbSourceNone.Name = "rbSourceNone";
            this.rbSourceNone.Size = new System.Drawing.Size(63, 21);
            this.rbSourceNone.TabIndex = 0;
            this.rbSourceNone.TabStop = true;
            this.rbSourceNone.Text = "None";
            this.rbSourceNone.UseVisualStyleBackColor = true;
            this.rbSourceNone.CheckedChanged += new System.EventHandler(this.rbSourceNone_CheckedChanged);
            // 
            // chkSourceLivesFromTarget
            // 
            this.chkSourceLivesFromTarget.AutoSize = true;
            this.chkSourceLivesFromTarget.BackColor = System.Drawing.SystemColors.Control;
            this.chkSourceLivesFromTarget.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSourceLivesFromTarget.Location = new System.Drawing.Point(21, 62);
            this.chkSourceLivesFromTarget.Margin = new System.Windows.Forms.Padding(4);
            this.chkSourceLivesFromTarget.Name = "chkSourceLivesFromTarget";
            this.chkSourceLivesFromTarget.Size = new System.Drawing.Size(185, 21);
            this.chkSourceLivesFromTarget.TabIndex = 79;
            this.chkSourceLivesFromTarget.Text = "Source lives from Target";
            this.chkSourceLivesFromTarget.UseVisualStyleBackColor = false;
            this.chkSourceLivesFromTarget.CheckedChanged += new System.EventHandler(this.chkSourceLivesFromTarget_CheckedChanged);
            // 
            // chkSourceMultiresult
            // 
            this.chkSourceMultiresult.AutoSize = true;
            this.chkSourceMultiresult.BackColor = System.Drawing.SystemColors.Control;
            this.chkSourceMultiresult.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSourceMultiresult.Location = new System.Drawing.Point(131, 34);
            this.chkSourceMultiresult.Margin = new System.Windows.Forms.Padding(4);
            this.chkSourceMultiresult.Name = "chkSourceMultiresult";
            this.chkSourceMultiresult.Size = new System.Drawing.Size(94, 21);
            this.chkSourceMultiresult.TabIndex = 78;
            this.chkSourceMultiresult.Text = "Multiresult";
            this.chkSourceMultiresult.UseVisualStyleBackColor = false;
            this.chkSourceMultiresult.CheckedChanged += new System.EventHandler(this.chkSourceMultiresult_CheckedChanged);
            // 
            // chkSourceMandatory
            // 
            this.chkSourceMandatory.AutoSize = true;
            this.chkSourceMandatory.BackColor = System.Drawing.SystemColors.Control;
            this.chkSourceMandatory.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSourceMandatory.Location = new System.Drawing.Point(21, 33);
            this.chkSourceMandatory.Margin = new System.Windows.Forms.Padding(4, 2, 4, 4);
            this.chkSourceMandatory.Name = "chkSourceMandatory";
            this.chkSourceMandatory.Size = new System.Drawing.Size(97, 21);
            this.chkSourceMandatory.TabIndex = 77;
            this.chkSourceMandatory.Text = "Mandatory";
            this.chkSourceMandatory.UseVisualStyleBackColor = false;
            this.chkSourceMandatory.CheckedChanged += new System.EventHandler(this.chkSourceMandatory_CheckedChanged);
            // 
            // tvLinks
            // 
            this.tvLinks.BackColor = System.Drawing.SystemColors.Control;
            this.tvLinks.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tvLinks.Indent = 16;
            this.tvLinks.Location = new System.Drawing.Point(8, 23);
            this.tvLinks.Margin = new System.Windows.Forms.Padding(4);
            this.tvLinks.Name = "tvLinks";
            this.tvLinks.NodeFont = new System.Drawing.Font("Arial", 10F);
            this.tvLinks.RowHeight = 16;
            this.tvLinks.RowSpacing = 2;
            this.tvLinks.Size = new System.Drawing.Size(431, 534);
            this.tvLinks.TabIndex = 1;
            this.tvLinks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvLinks_MouseUp);
            this.tvLinks.NodeActivateEvent += new StructureView.NodeActivated(this.tvLinks_NodeActivateEvent);
            // 
            // lblTargetName
            // 
            this.lblTargetName.AutoSize = true;
            this.lblTargetName.Location = new System.Drawing.Point(701, 23);
            this.lblTargetName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTargetName.Name = "lblTargetName";
            this.lblTargetName.Size = new System.Drawing.Size(113, 17);
            this.lblTargetName.TabIndex = 86;
            this.lblTargetName.Text = "TargetLinkName";
            // 
            // lblSourceName
            // 
            this.lblSourceName.AutoSize = true;
            this.lblSourceName.Location = new System.Drawing.Point(483, 23);
            this.lblSourceName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSourceName.Name = "lblSourceName";
            this.lblSourceName.Size = new System.Drawing.Size(116, 17);
            this.lblSourceName.TabIndex = 85;
            this.lblSourceName.Text = "SourceLinkName";
            // 
            // bttnCancel
            // 
            this.bttnCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bttnCancel.BackgroundImage")));
            this.bttnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bttnCancel.FlatAppearance.BorderSize = 0;
            this.bttnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bttnCancel.Location = new System.Drawing.Point(1325, 615);
            this.bttnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.bttnCancel.Name = "bttnCancel";
            this.bttnCancel.Size = new System.Drawing.Size(43, 39);
            this.bttnCancel.TabIndex = 6;
            this.bttnCancel.Click += new System.EventHandler(this.bttnCancel_Click);
            // 
            // bttnOK
            // 
            this.bttnOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bttnOK.BackgroundImage")));
            this.bttnOK.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bttnOK.FlatAppearance.BorderSize = 0;
            this.bttnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bttnOK.Location = new System.Drawing.Point(16, 615);
            this.bttnOK.Margin = new System.Windows.Forms.Padding(4);
            this.bttnOK.Name = "bttnOK";
            this.bttnOK.Size = new System.Drawing.Size(43, 39);
            this.bttnOK.TabIndex = 5;
            this.bttnOK.Click += new System.EventHandler(this.bttnOK_Click);
            // 
            // lblToolTip
            // 
            this.lblToolTip.AutoSize = true;
            this.lblToolTip.BackColor = System.Drawing.SystemColors.Info;
            this.lblToolTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblToolTip.ForeColor = System.Drawing.SystemColors.InfoText;
            this.lblToolTip.Location = new System.Drawing.Point(1311, -10);
            this.lblToolTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 2);
            this.lblToolTip.Name = "lblToolTip";
            this.lblToolTip.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblToolTip.Size = new System.Drawing.Size(58, 19);
            this.lblToolTip.TabIndex = 88;
            this.lblToolTip.Text = "ToolTip";
            this.lblToolTip.Visible = false;
            // 
            // bttnUsers
            // 
            this.bttnUsers.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("bttnUsers.BackgroundImage")));
            this.bttnUsers.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bttnUsers.FlatAppearance.BorderSize = 0;
            this.bttnUsers.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bttnUsers.Location = new System.Drawing.Point(79, 618);
            this.bttnUsers.Margin = new System.Windows.Forms.Padding(4);
            this.bttnUsers.Name = "bttnUsers";
            this.bttnUsers.Size = new System.Drawing.Size(43, 39);
            this.bttnUsers.TabIndex = 89;
            this.bttnUsers.Click += new System.EventHandler(this.bttnUsers_Click);
            // 
            // frmApplicationManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1384, 670);
            this.Controls.Add(this.grpMain);
            this.Controls.Add(this.bttnUsers);
            this.Controls.Add(this.lblToolTip);
            this.Controls.Add(this.bttnCancel);
            this.Controls.Add(this.bttnOK);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmApplicationManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ApplicationManager";
            this.grpMain.ResumeLayout(false);
            this.grpLinks.ResumeLayout(false);
            this.grpLinks.PerformLayout();
            this.grpTargetOptions.ResumeLayout(false);
            this.grpTargetOptions.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.grpSourceOptions.ResumeLayout(false);
            this.grpSourceOptions.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Non-admins get a narrower form holding only the application tree. Both trees are
        /// displayed empty here; reload is what fills the application tree.
        /// </summary>
        public frmApplicationManager(Session Session, Nexus Nexus, DBGUIApp DBGUIApp) 
        {
            this.DBGUIApp = DBGUIApp;
            this.Session = Session;
            this.Nexus = Nexus;
            InitializeComponent();
            // Sorting is switched on here, and every node added later sets SortKey to its own
            // text, so both trees order by the displayed caption.
            this.tvApplications.Sorted = true;
            this.tvLinks.Sorted = true;
            // A failed login or a non-admin user shrinks grpMain to 431 + 10 = 441 pixels and the
            // client area to 441 + 32 = 473, and hides the link editor and the users button.
            if (!Nexus.login() || !NexusSpace.Nexus.Session.CurrentUser.isAdmin())
            {
                this.grpMain.Size = new Size(this.tvApplications.Width+10, this.grpMain.Size.Height);
                this.ClientSize = new Size(this.grpMain.Width + 32, this.ClientSize.Height);
                this.grpLinks.Visible = false;
                this.bttnUsers.Visible = false;
            }
            // Pins the cancel button 12 pixels from the right edge after any shrinking, for
            // example 1384 - 43 - 12 = 1329 at full width and 473 - 43 - 12 = 418 when shrunk.
            bttnCancel.Left = this.ClientSize.Width - bttnCancel.Width - 12;
            
            tvApplications.Display();
            tvLinks.Display();
            // Colouring runs after the controls exist and after the size change, so every visible
            // control gets the scheme.
            Nexus.setColors();
            DBGUIApp.Scheme.colorize(this);
        }

        /// <summary>
        /// Rebuilds the application tree from every ApplicationDefinition in Nexus.Context and
        /// leaves the link tree empty until an application is activated. The loop can be slow
        /// because an admin session creates each application's helper as it goes.
        /// </summary>
        public void reload()
        {
            tvApplications.Display();
            tvLinks.Display();
            // The wait cursor and DoEvents let the form repaint before the trees are cleared and
            // the loop starts.
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();
            tvApplications.removeAllNodes();
            tvLinks.removeAllNodes();

            // Template for the two-state load icon. Picture and caption index 0 is the off state
            // and index 1 the on state, matching the StateIndex set per node below and read back
            // in tvApplications_IconStateChangeEvent.
            StructureStateIcon LoadOnStartup = new StructureStateIcon(Session);
            LoadOnStartup.ZoomWhenActive = false;
            LoadOnStartup.IconID = "LoadOnStartup";
            BorderPicture Bmp = new BorderPicture(Session);
            Bmp.Bmp = Resources.False.ToBitmap();
            LoadOnStartup.Pictures.Add(Bmp);
            Bmp = new BorderPicture(Session);
            Bmp.Bmp = Resources.True.ToBitmap();
            LoadOnStartup.Pictures.Add(Bmp);
            LoadOnStartup.Captions.Add(Nexus.Scheme.CaptionLoadOnStartup);
            LoadOnStartup.Captions.Add(Nexus.Scheme.CaptionLoadOnStartup);

            StructureStateIcon OpenOnStartup = new StructureStateIcon(Session);
            OpenOnStartup.ZoomWhenActive = false;
            OpenOnStartup.IconID = "OpenOnStartup";
            Bmp = new BorderPicture(Session);
            Bmp.Bmp = Resources.False.ToBitmap();
            OpenOnStartup.Pictures.Add(Bmp);
            Bmp = new BorderPicture(Session);
            Bmp.Bmp = Resources.True.ToBitmap();
            OpenOnStartup.Pictures.Add(Bmp);
            OpenOnStartup.Captions.Add(Nexus.Scheme.CaptionOpenOnStartup);
            OpenOnStartup.Captions.Add(Nexus.Scheme.CaptionOpenOnStartup);

            // The progress bar stays at the midpoint, value 1 of the range 0 to 2, and does not
            // advance per application; only the label text changes as each Dll is reached.
            Nexus.ProgressDialog.Progress.Minimum = 0;
            Nexus.ProgressDialog.Progress.Maximum = 2;
            Nexus.ProgressDialog.Progress.Value = 1;
            Nexus.ProgressDialog.lblText.Text = DBGUIApp.Scheme.CaptionDoLoad.getTranslation() + " ... ";
            Nexus.ProgressDialog.Show();
            Application.DoEvents();
            // Only saveables that are ApplicationDefinition objects become nodes; every other kind
            // in the context is passed over.
            foreach (iSaveable S in Nexus.Context.getSaveables())
            {
                if (S is ApplicationDefinition)
                {
                    ApplicationDefinition APD = (ApplicationDefinition)S;
                    // The label shows the Dll file name without its extension, for example Orders
                    // for Orders.dll.
                    Nexus.ProgressDialog.lblText.Text = DBGUIApp.Scheme.CaptionDoLoad.getTranslation() + " ... " + Utilities.getFileNameWithoutExtension(APD.Dll);
                    Application.DoEvents();
                    bool Success = false;
                    // Only an admin creates the helper here. The node below is added whatever
                    // Success reports.
                    if (Session.CurrentUser.isAdmin())
                    {
                        APD.createApplicationHelper(ref Success);
                    }
                    // The node's Tag holds the definition. The icon-state, delete and activation
                    // handlers cast it back from there.
                    StructureNode node = tvApplications.addNode(APD.getApplicationName(), false);
                    node.Tag = APD;
                    node.SortKey = node.Text;
                  
                    // Each node gets its own clone of the template to carry its StateIndex. Index
                    // 1 means load on start and 0 means not, read from Nexus by application name.
                    StructureStateIcon StateIcon = (StructureStateIcon)LoadOnStartup.clone();
                    if (Nexus.loadOnStartup(APD.getApplicationName()))
                    {
                        StateIcon.StateIndex = 1;
                    }
                    else
                    {
                        StateIcon.StateIndex = 0;
                    }
                    node.addIcon(StateIcon);

                    // Falls back to the built-in Nexus icon when Nexus has none for this
                    // application.
                    System.Drawing.Icon IC = Nexus.getIcon(APD.getApplicationName());
                    if (IC == null) IC = Properties.Resources.Nexus;
                    StructureIcon sti = new StructureIcon(Session);
                    sti.ZoomWhenActive = false;
                    sti.Picture = new BorderPicture(Session);
                    sti.Picture.Bmp = IC.ToBitmap();
                    node.addIcon(sti);
                }
            }
            // Hides the progress dialog and reapplies colours so the new nodes and icons pick up
            // the scheme.
            Nexus.ProgressDialog.Hide();
            Nexus.setColors();
            DBGUIApp.Scheme.colorize(this);
            tvApplications.Display();
            tvLinks.Display();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Edits the SourceCaption of the active link in place. The node text is rebuilt only if
        /// the edit is confirmed and the helper is found. Like the listing, it names the target
        /// application under the source application, and the source application otherwise.
        /// </summary>
        private void bttnSourceCaption_Click(object sender, EventArgs e)
        {
            StructureNode SN = tvLinks.getActiveNode();
            if (SN != null && SN.Tag is ApplicationLink)
            {
                frmTranslation frmToEdit = new frmTranslation(Session, DBGUIApp);
                if (frmToEdit.edit(((ApplicationLink)SN.Tag).SourceCaption))
                {
                    String Other = ((ApplicationLink)SN.Tag).SourceApplication;
                    if (tvApplications.getActiveNode() == null || ((ApplicationDefinition)tvApplications.getActiveNode().Tag).getApplicationName().ToUpper() == Other.ToUpper()) Other = ((ApplicationLink)SN.Tag).TargetApplication;
                    ApplicationHelper appOther = Nexus.getApplicationHelper(Other);
                    if (appOther != null)
                    {
                        String Caption = appOther.ApplicationName;
                        Caption += " (" + ((ApplicationLink)SN.Tag).SourceCaption.getTranslation();
                        Caption += " -> " + ((ApplicationLink)SN.Tag).TargetCaption.getTranslation();
                        Caption += ")";
                        SN.Text = Caption;
                        tvLinks.Display();
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as bttnSourceCaption_Click but edits TargetCaption. The node text is rebuilt
        /// from both captions either way, in source -&gt; target order.
        /// </summary>
        private void bttnTargetCaption_Click(object sender, EventArgs e)
        {
            StructureNode SN = tvLinks.getActiveNode();
            if (SN != null && SN.Tag is ApplicationLink)
            {
                frmTranslation frmToEdit = new frmTranslation(Session, DBGUIApp);
                if (frmToEdit.edit(((ApplicationLink)SN.Tag).TargetCaption))
                {
                    String Other = ((ApplicationLink)SN.Tag).SourceApplication;
                    // For a link from Alpha to Beta, activating Alpha turns Other into Beta, while
                    // activating Beta leaves it Alpha. Either way the node names the application
                    // on the far side of the link.
                    if (tvApplications.getActiveNode() == null || ((ApplicationDefinition)tvApplications.getActiveNode().Tag).getApplicationName().ToUpper() == Other.ToUpper()) Other = ((ApplicationLink)SN.Tag).TargetApplication;
                    ApplicationHelper appOther = Nexus.getApplicationHelper(Other);
                    if (appOther != null)
                    {
                        String Caption = appOther.ApplicationName;
                        // The rebuilt text joins the captions with " -> ", while the link listing
                        // and NewLink use " <-> ", so an edited node reads differently until the
                        // link tree is rebuilt.
                        Caption += " (" + ((ApplicationLink)SN.Tag).SourceCaption.getTranslation();
                        Caption += " -> " + ((ApplicationLink)SN.Tag).TargetCaption.getTranslation();
                        Caption += ")";
                        SN.Text = Caption;
                        tvLinks.Display();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the box onto the active link's definition, the Link object and not the
        /// ApplicationLink wrapper. BusyLoading is true while tvLinks_NodeActivateEvent copies a
        /// link's values into the boxes, which keeps that fill from writing the same values back.
        /// </summary>
        private void chkSourceMandatory_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Source_Mandatory = chkSourceMandatory.Checked;
                }
            }
        }

        /// <summary>
        /// Same BusyLoading guard and active-link check as chkSourceMandatory_CheckedChanged; sets
        /// Source_MultiResult on the underlying definition.
        /// </summary>
        private void chkSourceMultiresult_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Source_MultiResult = chkSourceMultiresult.Checked;
                }
            }
        }

        /// <summary>
        /// Same guard; sets Source_LivesFromTarget on the underlying definition.
        /// </summary>
        private void chkSourceLivesFromTarget_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Source_LivesFromTarget = chkSourceLivesFromTarget.Checked;
                }
            }
        }

        /// <summary>
        /// Same guard; the target-side counterpart of chkSourceMandatory_CheckedChanged.
        /// </summary>
        private void chkTargetMandatory_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Target_Mandatory = chkTargetMandatory.Checked;
                }
            }
        }

        /// <summary>
        /// Same guard; sets Target_MultiResult on the underlying definition.
        /// </summary>
        private void chkTargetMultiresult_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Target_MultiResult = chkTargetMultiresult.Checked;
                }
            }
        }

        /// <summary>
        /// Same guard; sets Target_LivesFromSource on the underlying definition.
        /// </summary>
        private void chkTargetLivesFromSource_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Target_LivesFromSource = chkTargetLivesFromSource.Checked;
                }
            }
        }

        /// <summary>
        /// CheckedChanged fires both for the radio being cleared and for the one being set, so the
        /// Checked test lets only the newly selected button write its behaviour.
        /// </summary>
        private void rbTargetNone_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading && rbTargetNone.Checked)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Target_DuplicationBehavior = DBCAPI.DBLinkDefinition.DuplicationBehavior.None;
                }
            }
        }

        /// <summary>
        /// Same pattern as rbTargetNone_CheckedChanged; selecting Keep writes Keep to the target
        /// duplication behaviour.
        /// </summary>
        private void rbTargetKeep_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading && rbTargetKeep.Checked)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Target_DuplicationBehavior = DBCAPI.DBLinkDefinition.DuplicationBehavior.Keep;
                }
            }
        }

        /// <summary>
        /// Same pattern; selecting Duplicate writes Duplicate to the target duplication behaviour.
        /// </summary>
        private void rbTargetDuplicate_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading && rbTargetDuplicate.Checked)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Target_DuplicationBehavior = DBCAPI.DBLinkDefinition.DuplicationBehavior.Duplicate;
                }
            }
        }

        /// <summary>
        /// Source-side counterpart of rbTargetNone_CheckedChanged, writing
        /// Source_DuplicationBehavior.
        /// </summary>
        private void rbSourceNone_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading && rbSourceNone.Checked)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Source_DuplicationBehavior = DBCAPI.DBLinkDefinition.DuplicationBehavior.None;
                }
            }
        }

        private void rbSourceKeep_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading && rbSourceKeep.Checked)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Source_DuplicationBehavior = DBCAPI.DBLinkDefinition.DuplicationBehavior.Keep;
                }
            }
        }

        private void rbSourceDuplicate_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading && rbSourceDuplicate.Checked)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Link.Source_DuplicationBehavior = DBCAPI.DBLinkDefinition.DuplicationBehavior.Duplicate;
                }
            }
        }

        /// <summary>
        /// Runs only for a logged-in admin. It records the node under the pointer and, on a right
        /// click, clears and refills the shared context menu. The Delete item is offered only over
        /// a node, but DeleteLink acts on tvLinks' active node rather than on CurrentNode.
        /// </summary>
        private void tvLinks_MouseUp(object sender, MouseEventArgs e)
        {
            if (Nexus.login() && NexusSpace.Nexus.Session.CurrentUser.isAdmin())
            {
                CurrentNode = tvLinks.getNode(e.X, e.Y);
                if (e.Button == MouseButtons.Right)
                {
                    contextMenu1.MenuItems.Clear();
                    contextMenu1.MenuItems.Add(new MenuItem("New link", new EventHandler(NewLink)));
                    if (CurrentNode != null)
                    {
                        contextMenu1.MenuItems.Add(new MenuItem("Delete link", new EventHandler(DeleteLink)));
                    }
                    System.Drawing.Point P = new System.Drawing.Point(e.X, e.Y);
                    // The menu is shown only while the tree is visible; for non-admins grpLinks is
                    // hidden by the constructor.
                    if (tvLinks.Visible)
                    {
                        contextMenu1.Show(tvLinks, P);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike tvLinks_MouseUp, CurrentNode is updated for any user and any button; the admin
        /// check guards only the menu.
        /// </summary>
        private void tvApplications_MouseUp(object sender, MouseEventArgs e)
        {
            CurrentNode = tvApplications.getNode(e.X, e.Y);
            if (e.Button == MouseButtons.Right && Nexus.login() && NexusSpace.Nexus.Session.CurrentUser.isAdmin())
            {
                contextMenu1.MenuItems.Clear();
                contextMenu1.MenuItems.Add(new MenuItem("Open application", new EventHandler(OpenApplication)));
                if (CurrentNode != null)
                {
                    // As with links, Delete appears only over a node, and DeleteApplication works
                    // on the active node.
                    contextMenu1.MenuItems.Add(new MenuItem("Delete", new EventHandler(DeleteApplication)));
                }
                System.Drawing.Point P = new System.Drawing.Point(e.X, e.Y);
                if (tvApplications.Visible)
                {
                    contextMenu1.Show(tvApplications, P);
                }
            }
        }

        /// <summary>
        /// Registers a Dll or Exe chosen by the user as an application. It finds or creates the
        /// ApplicationDefinition keyed by the file name without extension and records the Dll path.
        /// When no helper of that name is loaded yet, it initialises one and adds its node to the
        /// tree.
        /// </summary>
        private void OpenApplication(Object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.Filter = "Dll; Exe|*.Dll;*.Exe";
            openFileDialog1.CheckFileExists = true;
            openFileDialog1.InitialDirectory = Nexus.DllDir;
            try
            {
                // Creating the directory first lets the dialog open inside it. Any failure is
                // ignored and the dialog is still shown.
                if (!Directory.Exists(openFileDialog1.InitialDirectory)) Directory.CreateDirectory(openFileDialog1.InitialDirectory); 
            }
            catch
            {
            }
            DialogResult R = openFileDialog1.ShowDialog();
            if (R == DialogResult.OK)
            {
                // The application name is the file name without extension, so Orders.dll and
                // Orders.exe both map to Orders.
                String ApplicationName = Utilities.getFileNameWithoutExtension(openFileDialog1.FileName);
                ApplicationDefinition AppDef = null;
                // Matching is case-insensitive and the loop does not stop at a hit, so with
                // several matches the last one found is used.
                foreach (iSaveable S in Nexus.Context.getSaveables())
                {
                    if (S is ApplicationDefinition)
                    {
                        if (((ApplicationDefinition)S).getApplicationName().ToUpper() == ApplicationName.ToUpper())
                        {
                            AppDef = (ApplicationDefinition)S;
                        }
                    }
                }
                if (AppDef == null)
                {
                    AppDef = new ApplicationDefinition(Session, Nexus, DBGUIApp);
                    // An application named Orders gets the ID AppDef.Interface.Orders. The
                    // definition is saved at once, before its Dll path is set below.
                    AppDef.setID("AppDef.Interface." + ApplicationName);
                    AppDef.ApplicationName = ApplicationName;
                    Nexus.Context.save(AppDef);
                }
                // A path that contains DllDir has DllDir.Length characters cut off the front. With
                // a 10-character DllDir and a 17-character file path inside it, Substring(10, 7)
                // keeps the last 7 characters. Other files keep their full path. The path is
                // written before the loaded-helper check, so an existing definition is updated
                // even when the method returns early.
                if (openFileDialog1.FileName.Contains(Nexus.DllDir))
                {
                    AppDef.Dll = openFileDialog1.FileName.Substring(Nexus.DllDir.Length, openFileDialog1.FileName.Length - Nexus.DllDir.Length);
                }
                else
                {
                    AppDef.Dll = openFileDialog1.FileName;
                }

                ApplicationHelper AppHelper = null;
                // If a helper with this name is already loaded, no node is added and the user is
                // only told about the restart or the load failure.
                foreach (ApplicationHelper appHelp in Nexus.Applications.Values)
                {
                    if (appHelp.ApplicationName.ToUpper() == ApplicationName.ToUpper())
                    {
                        if (appHelp.Interface != null)
                        {
                            AppHelper = appHelp;
                            TimeoutMessageBox.Show("The changes will take place after restart of Nexus.");
                            openFileDialog1.Dispose();
                            return;
                        }
                        else
                        {
                            TimeoutMessageBox.Show("Info: This Application could not be loaded!");
                            openFileDialog1.Dispose();
                            return;
                        }
                    }
                }
                if (AppHelper == null)
                {
                    bool Success = false;
                    // initApplication receives the full chosen path, not the relative Dll value. A
                    // null helper adds no node.
                    AppHelper = Nexus.initApplication(openFileDialog1.FileName, null, ref Success);
                }
                if (AppHelper != null)
                {
                    // Same two-state icon templates as in reload, with index 0 off and index 1 on.
                    StructureStateIcon LoadOnStartup = new StructureStateIcon(Session);
                    LoadOnStartup.ZoomWhenActive = false;
                    LoadOnStartup.IconID = "LoadOnStartup";
                    BorderPicture Bmp = new BorderPicture(Session);
                    Bmp.Bmp = Resources.False.ToBitmap();
                    LoadOnStartup.Pictures.Add(Bmp);
                    Bmp = new BorderPicture(Session);
                    Bmp.Bmp = Resources.True.ToBitmap();
                    LoadOnStartup.Pictures.Add(Bmp);
                    LoadOnStartup.Captions.Add(Nexus.Scheme.CaptionLoadOnStartup);
                    LoadOnStartup.Captions.Add(Nexus.Scheme.CaptionLoadOnStartup);

                    StructureStateIcon OpenOnStartup = new StructureStateIcon(Session);
                    OpenOnStartup.ZoomWhenActive = false;
                    OpenOnStartup.IconID = "OpenOnStartup";
                    Bmp = new BorderPicture(Session);
                    Bmp.Bmp = Resources.False.ToBitmap();
                    OpenOnStartup.Pictures.Add(Bmp);
                    Bmp = new BorderPicture(Session);
                    Bmp.Bmp = Resources.True.ToBitmap();
                    OpenOnStartup.Pictures.Add(Bmp);
                    OpenOnStartup.Captions.Add(Nexus.Scheme.CaptionOpenOnStartup);
                    OpenOnStartup.Captions.Add(Nexus.Scheme.CaptionOpenOnStartup);

                    // The new node is tagged with the definition, just like the nodes built in
                    // reload.
                    StructureNode node = tvApplications.addNode(AppDef.getApplicationName(), false);
                    node.Tag = AppDef;
                    node.SortKey = node.Text;

                    StructureStateIcon StateIcon = (StructureStateIcon)LoadOnStartup.clone();
                    if (Nexus.loadOnStartup(AppDef.getApplicationName()))
                    {
                        StateIcon.StateIndex = 1;
                    }
                    else
                    {
                        StateIcon.StateIndex = 0;
                    }
                    node.addIcon(StateIcon);

                    // The icon is looked up by the helper's name, while the node text uses the
                    // definition's name; both come from the same file name.
                    System.Drawing.Icon IC = Nexus.getIcon(AppHelper.ApplicationName);
                    if (IC == null) IC = Properties.Resources.Nexus;
                    StructureIcon sti = new StructureIcon(Session);
                    sti.ZoomWhenActive = false;
                    sti.Picture = new BorderPicture(Session);
                    sti.Picture.Bmp = IC.ToBitmap();
                    node.addIcon(sti);
                    // Making the new node active selects the application that was just opened.
                    tvApplications.setActiveNode(node);
                }
            }
            openFileDialog1.Dispose();
        }

        /// <summary>
        /// Re-checks admin rights at the moment of the click, since the menu was built earlier.
        /// </summary>
        private void DeleteApplication(Object sender, EventArgs e)
        {
            if (Nexus.login() && NexusSpace.Nexus.Session.CurrentUser.isAdmin())
            {
                StructureNode SN = tvApplications.getActiveNode();
                if (SN != null && SN.Tag is ApplicationDefinition)
                {
                    ((ApplicationDefinition)SN.Tag).delete();
                    // The node is removed only after the definition's delete call returns.
                    tvApplications.removeNode(SN, true);
                }
            }
        }

        /// <summary>
        /// Persists a toggle of a node's state icon. State 0 means off and any other state means
        /// on, following the picture order set up in reload.
        /// </summary>
        private void tvApplications_IconStateChangeEvent(StructureNode SN, StructureStateIcon STI)
        {
            if (SN != null)
            {
                ApplicationDefinition AppDef = (ApplicationDefinition)SN.Tag;
                // Icons are told apart by IconID, so the strings here must match those assigned in
                // reload and OpenApplication.
                if (STI.IconID == "OpenOnStartup")
                {
                    if (STI.StateIndex == 0)
                    {
                        Nexus.setOpenOnStartup(AppDef.getApplicationName(), false);
                    }
                    else
                    {
                        Nexus.setOpenOnStartup(AppDef.getApplicationName(), true);
                    }
                }
                else if (STI.IconID == "LoadOnStartup")
                {
                    if (STI.StateIndex == 0)
                    {
                        Nexus.setLoadOnStartup(AppDef.getApplicationName(), false);
                    }
                    else
                    {
                        // Turning LoadOnStartup on first creates the application's helper,
                        // whatever Success reports, and then stores the flag.
                        bool Success = false;
                        AppDef.createApplicationHelper(ref Success);
                        Nexus.setLoadOnStartup(AppDef.getApplicationName(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Creates or reuses a link from the active application to one the user picks. The chain
        /// is: pick the target helper, pick a source and a target link set (each skipped when only
        /// one exists), then pick an existing matching link or, by selecting none, name a new one.
        /// A cancelled dialog or an empty link-set list ends the method without changes. The chosen
        /// ApplicationLink is then bound to a DBLinkDefinition, rebuilt from the two link sets and
        /// saved in both sessions.
        /// </summary>
        private void NewLink(Object sender, EventArgs e)
        {
            StructureNode SN = tvApplications.getActiveNode();
            if (SN != null && SN.Tag is ApplicationDefinition)
            {
                // Without a loaded helper for the active application nothing happens, because its
                // link sets come from the helper's interface.
                ApplicationHelper AH = Nexus.getApplicationHelper(((ApplicationDefinition)SN.Tag).getApplicationName());
                if (AH != null)
                {
                    // AL carries each selection in and out of SelectionManager. It holds the
                    // preselection before a call and is read at index 0 afterwards, while TL holds
                    // the candidate list.
                    ArrayList AL = new ArrayList();
                    ArrayList TL = new ArrayList();
                    TL.AddRange(Nexus.Applications.Values);
                    SelectionManager SM = new SelectionManager(Session, DBGUIApp, true);
                    if (SM.manageSelection(TL, AL, "Select targetapplication", true, false, false, this))
                    {
                        ApplicationHelper TargetAH = (ApplicationHelper)AL[0];
                        ArrayList LSL = AH.Interface.getLinkSets();
                        if (LSL != null && LSL.Count > 0)
                        {
                            AL.Clear();
                            AL.Add(LSL[0]);
                            // With a single link set the short-circuit skips the dialog and uses
                            // the preselected LSL[0].
                            if (LSL.Count == 1 || SM.manageSelection(LSL, AL, "Select source linkset", true, false, false, this))
                            {
                                NexusLinkSet SourceLS = (NexusLinkSet)AL[0];
                                // LSL is reused for the target helper's link sets once the source
                                // set is fixed.
                                LSL = TargetAH.Interface.getLinkSets();
                                if (LSL != null && LSL.Count > 0)
                                {
                                    AL.Clear();
                                    AL.Add(LSL[0]);
                                    if (LSL.Count == 1 || SM.manageSelection(LSL, AL, "Select target linkset", true, false, false, this))
                                    {
                                        NexusLinkSet TargetLS = (NexusLinkSet)AL[0];
                                        TL.Clear();
                                        ApplicationLink AL2 = null;
                                        foreach (iSaveable S in Nexus.Context.getSaveables())
                                        {
                                            if (S is ApplicationLink)
                                            {
                                                AL2 = (ApplicationLink)S;
                                                // Candidates must match both link set IDs and both
                                                // application names exactly, case included, so only
                                                // links in the same direction are offered.
                                                if ((AL2.SourceLinkSet == SourceLS.ID && AL2.TargetLinkSet == TargetLS.ID) &&
                                                    (AL2.SourceApplication == AH.ApplicationName && AL2.TargetApplication == TargetAH.ApplicationName))
                                                {
                                                    TL.Add(AL2);
                                                }
                                            }
                                        }
                                        AL.Clear();
                                        if (TL.Count > 0)
                                        {
                                            AL.Add(TL[0]);
                                        }
                                        // With no candidates the dialog is skipped and AL is
                                        // empty, which leads to creating a new link. With
                                        // candidates, the first is preselected, and clearing it in
                                        // the dialog also means create new.
                                        if (AL.Count == 0 || SM.manageSelection(TL, AL, "Select link (None = Create new link)", false, false, false, this))
                                        {
                                            DBCAPI.DBLinkDefinition Link = null;
                                            AL2 = null;
                                            if (AL.Count > 0)
                                            {
                                                AL2 = (ApplicationLink)AL[0];
                                            }
                                            else
                                            {
                                                bool Confirmed = false;
                                                // The prompt suggests the application name, an
                                                // underscore and the link set ID, for example
                                                // Alpha_Orders.
                                                String SourceLinkname = InputBox.show("Enter RelationName in Sourcedirection", "New Link", AH.ApplicationName + "_" + SourceLS.ID, ref Confirmed, DBGUIApp);
                                                // The flow continues only when the first prompt is
                                                // confirmed. The same flag then guards the second
                                                // prompt at the check below.
                                                if (!Confirmed) return;   
                                                // An empty first name also ends the method before
                                                // the second prompt.
                                                if (SourceLinkname == "") return;                                             
                                                String TargetLinkname = InputBox.show("Enter RelationName in Targetdirection", "New Link", TargetAH.ApplicationName + "_" + TargetLS.ID, ref Confirmed, DBGUIApp);
                                                // The link is built only when the second prompt is
                                                // also confirmed and neither name is empty.
                                                // Otherwise AL2 stays null and nothing is added.
                                                if (Confirmed && TargetLinkname!="" && SourceLinkname!="")
                                                {
                                                    // Spaces become underscores and both names are
                                                    // upper-cased before joining, so Order Items and
                                                    // Customer give ORDER_ITEMS_CUSTOMER.
                                                    String DataTable = SourceLinkname.Replace(" ", "_").ToUpper() + "_" + TargetLinkname.Replace(" ", "_").ToUpper();
                                                    for (int i = 0; i < DataTable.Length; i++)
                                                    {
                                                        if (Char.IsWhiteSpace(DataTable, i) ||
                                                            Char.IsSymbol(DataTable, i) ||
                                                            Char.IsSeparator(DataTable, i) ||
                                                            Char.IsPunctuation(DataTable, i) ||
                                                            Char.IsControl(DataTable, i))
                                                        {
                                                            // Each replacement keeps the length the same, so the
                                                            // loop index stays aligned. For Order-Items the
                                                            // hyphen at index 5 becomes an underscore.
                                                            // Underscores count as punctuation but are replaced
                                                            // by an underscore, so they stay unchanged.
                                                            DataTable = DataTable.Substring(0, i) + "_" + DataTable.Substring(i + 1, DataTable.Length - i - 1);
                                                        }
                                                    }
                                                    // The database name comes from the source
                                                    // application's interface; the target's database is
                                                    // not consulted.
                                                    String DataBase = AH.Interface.getDB().Name;
                                                    // Looks for an existing link with the same database
                                                    // and table and the same names, compared
                                                    // case-insensitively. The break keeps a match in AL2
                                                    // and every non-match resets it, so AL2 is null
                                                    // after the loop unless a match was found.
                                                    foreach (iSaveable S in Nexus.Context.getSaveables())
                                                    {
                                                        if (S is ApplicationLink)
                                                        {
                                                            AL2 = (ApplicationLink)S;
                                                            if (AL2.DataBase == DataBase && AL2.DataTable == DataTable &&
                                                                AL2.Source_LinkName.ToUpper() == SourceLinkname.ToUpper() &&
                                                                AL2.Target_LinkName.ToUpper() == TargetLinkname.ToUpper())
                                                            {
                                                                break;
                                                            }
                                                            AL2 = null;
                                                        }
                                                    }
                                                    if (AL2 == null)
                                                    {
                                                        // For source Alpha, target Beta, link sets A and B
                                                        // and names Owner and Item, the ID is AppLnk.Alpha
                                                        // -> Beta.A-B:OWNER <-> ITEM. An object the session
                                                        // already holds under that ID is reused instead of
                                                        // building a second one.
                                                        AL2 = (ApplicationLink)Session.getObject("AppLnk." + AH.ApplicationName + " -> " + TargetAH.ApplicationName + "." + SourceLS.ID + "-" + TargetLS.ID + ":" + SourceLinkname.ToUpper() + " <-> " + TargetLinkname.ToUpper());
                                                        if (AL2 == null)
                                                        {
                                                            AL2 = new ApplicationLink(Session);
                                                            AL2.setID( "AppLnk." + AH.ApplicationName + " -> " + TargetAH.ApplicationName + "." + SourceLS.ID + "-" + TargetLS.ID + ":" + SourceLinkname.ToUpper() + " <-> " + TargetLinkname.ToUpper());
                                                            AL2.DataBase = DataBase;
                                                            AL2.DataTable = DataTable;
                                                            AL2.Source_LinkName = SourceLinkname;
                                                            AL2.Target_LinkName = TargetLinkname;
                                                            AL2.SourceApplication = AH.ApplicationName;
                                                            AL2.TargetApplication = TargetAH.ApplicationName;
                                                            AL2.SourceLinkSet = SourceLS.ID;
                                                            AL2.TargetLinkSet = TargetLS.ID;
                                                            // Both captions start with the entered names as
                                                            // their default text.
                                                            AL2.SourceCaption.Default = SourceLinkname;
                                                            AL2.TargetCaption.Default = TargetLinkname;
                                                            Nexus.Context.save(AL2);
                                                        }
                                                    }
                                                }
                                            }
                                            // AL2 is null here when the second prompt was declined
                                            // or a name was empty, and then nothing more is done.
                                            if (AL2 != null)
                                            {
                                                // Prefers the link's own definition. Otherwise it
                                                // reuses a definition from the source session on the
                                                // same database and table, and only creates one when
                                                // neither exists.
                                                if (AL2.Link == null)
                                                {
                                                    foreach (DBCAPI.DBLinkDefinition LD in ((DBCAPI.DBCAPIApp)AH.Interface.getSession().DBCAPIApp).LinkDefinitions)
                                                    {
                                                        if (LD.DataBase == AL2.DataBase && LD.DataTable == AL2.DataTable)
                                                        {
                                                            Link = LD;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Link = AL2.Link;
                                                }
                                                if (Link == null)
                                                {
                                                    // A new definition is saved in Nexus' own DBCAPI
                                                    // context and added to its list. The ID is LINK.,
                                                    // the upper-cased database, a dot and the two names
                                                    // as entered, joined by <->.
                                                    Link = new DBCAPI.DBLinkDefinition(Session, (DBCAPI.DBCAPIApp)AH.Interface.getSession().DBCAPIApp, (DBGUIApp)AH.Interface.getSession().DBGUIApp);                                              
                                                    Link.DataBase = AL2.DataBase;
                                                    Link.Target_LinkName = AL2.Target_LinkName;
                                                    Link.Source_LinkName = AL2.Source_LinkName;
                                                    Link.TargetCaption = AL2.TargetCaption;
                                                    Link.SourceCaption = AL2.SourceCaption;
                                                    // The caption defaults are reset to the link names
                                                    // here, replacing any default set earlier.
                                                    AL2.SourceCaption.Default = AL2.Source_LinkName;
                                                    AL2.TargetCaption.Default = AL2.Target_LinkName;
                                                    // The data class is the two names joined by <->, for
                                                    // example Owner <-> Item.
                                                    Link.DataClass = AL2.Source_LinkName + " <-> " + AL2.Target_LinkName;
                                                    Link.setID("LINK." + Link.DataBase.ToUpper() + "." + AL2.Source_LinkName + " <-> " + AL2.Target_LinkName);
                                                    Link.save(Nexus.DBCAPIApp.Context);
                                                    Nexus.DBCAPIApp.LinkDefinitions.Add(Link);
                                                }  
                                                // Sources and Targets are replaced rather than
                                                // merged, so rerunning NewLink on an existing link
                                                // derives them again from the current link set
                                                // classes before build.
                                                Link.Sources.Clear();
                                                Link.Sources.AddRange(SourceLS.ClassDefinitions);
                                                Link.Targets.Clear();
                                                Link.Targets.AddRange(TargetLS.ClassDefinitions);
                                                Link.build();
                                                // The table name the built definition uses is copied
                                                // back, so AL2 and the definition agree on it.
                                                AL2.DataTable = Link.DataTable;
                                                AL2.Link = Link;
                                                
                                                // The definition is saved in both sessions and added
                                                // to both link lists, so each side knows the link.
                                                // The Contains checks skip the add where a list
                                                // already holds it, which also covers two
                                                // applications sharing a session.
                                                AH.Interface.getSession().save(Link);
                                                TargetAH.Interface.getSession().save(Link);
                                                if (!((DBCAPI.DBCAPIApp)AH.Interface.getSession().DBCAPIApp).LinkDefinitions.Contains(Link))
                                                {
                                                    ((DBCAPI.DBCAPIApp)AH.Interface.getSession().DBCAPIApp).LinkDefinitions.Add(Link);
                                                }
                                                if (!((DBCAPI.DBCAPIApp)TargetAH.Interface.getSession().DBCAPIApp).LinkDefinitions.Contains(Link))
                                                {
                                                    ((DBCAPI.DBCAPIApp)TargetAH.Interface.getSession().DBCAPIApp).LinkDefinitions.Add(Link);
                                                }
                                                // The node names the target application, matching
                                                // how tvApplications_NodeActivateEvent lists the
                                                // links of their source.
                                                String Caption = TargetAH.ApplicationName;
                                                Caption += " (" + AL2.SourceCaption.getTranslation();
                                                Caption += " <-> " + AL2.TargetCaption.getTranslation();
                                                Caption += ")";
                                                StructureNode node = tvLinks.addNode(Caption, false);
                                                node.SortKey = node.Text;
                                                node.Tag = AL2;
                                                // Unlike the application tree, a link node gets no
                                                // fallback icon when Nexus has none.
                                                System.Drawing.Icon IC = Nexus.getIcon(TargetAH.ApplicationName);
                                                if (IC != null)
                                                {
                                                    node.addIcon(StructureIcon.create(Session, IC.ToBitmap()));
                                                }
                                                tvLinks.Display();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Re-checks admin rights, then deletes the active link and removes its node. The
        /// underlying DBLinkDefinition is not touched here.
        /// </summary>
        private void DeleteLink(Object sender, EventArgs e)
        {
            if (Nexus.login() && NexusSpace.Nexus.Session.CurrentUser.isAdmin())
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).delete();
                    tvLinks.removeNode(SN, true);
                }
            }
        }

        /// <summary>
        /// Closes without calling initContexts or Nexus.save, unlike bttnOK_Click.
        /// </summary>
        private void bttnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void bttnOK_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();
            // initContexts runs for every user, before the admin-only steps.
            Nexus.initContexts();
            if (Session.CurrentUser.isAdmin())
            {
                DialogResult DR = TimeoutMessageBox.Show("Do you want to synchronize the databáses?", DBGUIApp.Scheme.CaptionApplicationName.getTranslation(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (DR == DialogResult.Yes)
                {
                    int percent = 0;
                    // The progress bar runs from 0 to the table count and advances before each
                    // table, so with 3 tables the label reads (1/3), (2/3) and (3/3).
                    int total = Nexus.AttachedTables.Count;
                    Nexus.ProgressDialog.Progress.Minimum = 0;
                    Nexus.ProgressDialog.Progress.Maximum = total;
                    Nexus.ProgressDialog.Progress.Value = percent;
                    Nexus.ProgressDialog.Show();
                    Application.DoEvents();
                    foreach (TableDefinition TB in Nexus.AttachedTables)
                    {
                        percent++;
                        Nexus.ProgressDialog.Progress.Value = percent;
                        Nexus.ProgressDialog.lblText.Text = Nexus.Scheme.CaptionSynchronizingDB.getTranslation() + " ... " + TB.Caption.getTranslation() + " (" + percent + "/" + total + ")";
                        Application.DoEvents();
                        // Closing the progress dialog stops the loop before the next table; tables
                        // already processed are not undone.
                        if (!Nexus.ProgressDialog.Visible) break;

                        TB.createInDB(true, false);
                    }
                    Nexus.ProgressDialog.Hide();
                }
                // An admin's changes are saved whether or not synchronisation was chosen or ran to
                // the end.
                Nexus.save();
            }            
            Cursor = Cursors.Default;
            // Colours are reapplied after the form closes.
            Close();
            Nexus.setColors();
        }

        /// <summary>
        /// Enables or disables the two option groups and the name labels together. Disabling also
        /// blanks both name boxes, which are read-only either way.
        /// </summary>
        private void enableLinkDefs(bool Enabled)
        {
            grpSourceOptions.Enabled = Enabled;
            grpTargetOptions.Enabled = Enabled;
            lblSourceName.Enabled = Enabled;
            lblTargetName.Enabled = Enabled;
            if (!Enabled)
            {
                txtSourceLinkName.Text = "";
                txtTargetLinkName.Text = "";                
            }
        }

        /// <summary>
        /// Toggles the whole link panel; disabling it also blanks the two link name boxes.
        /// </summary>
        private void enableAppDefs(bool Enabled)
        {
            grpLinks.Enabled = Enabled;
            if (!Enabled)
            {
                txtSourceLinkName.Text = "";
                txtTargetLinkName.Text = "";
            }
        }

        /// <summary>
        /// Rebuilds the link tree for the activated application. Everything is cleared and disabled
        /// first, so activating nothing or a non-application node leaves an empty, disabled panel.
        /// </summary>
        private void tvApplications_NodeActivateEvent(StructureNode SN)
        {
            tvLinks.removeAllNodes();
            enableAppDefs(false);
            if (SN != null && SN.Tag is ApplicationDefinition)
            {
                enableAppDefs(true);
                ApplicationDefinition AD = (ApplicationDefinition)SN.Tag;
                foreach( iSaveable S in Nexus.Context.getSaveables())
                {
                    if (S is ApplicationLink)
                    {
                        ApplicationLink AL = (ApplicationLink)S;
                        // A link whose source and target are both this application takes only this
                        // branch, so it appears once.
                        if (AL.SourceApplication.ToUpper() == AD.getApplicationName().ToUpper())
                        {
                            String CAPTION;
                            ApplicationHelper appSource = Nexus.getApplicationHelper(AL.SourceApplication);
                            ApplicationHelper appTarget = Nexus.getApplicationHelper(AL.TargetApplication);
                            // Links whose source or target helper is not loaded are not listed.
                            if (appSource != null && appTarget != null)
                            {
                                // Under its source application a link is named after the target;
                                // under its target, in the next branch, it is named after the
                                // source.
                                CAPTION = appTarget.ApplicationName;
                                CAPTION += " (" + AL.SourceCaption.getTranslation();
                                CAPTION += " <-> " + AL.TargetCaption.getTranslation();
                                CAPTION += ")";
                                StructureNode node = tvLinks.addNode(CAPTION, false);
                                node.SortKey = node.Text;
                                node.Tag = AL;
                                System.Drawing.Icon IC = Nexus.getIcon(appTarget.ApplicationName);
                                if (IC != null)
                                {
                                    node.addIcon(StructureIcon.create(Session, IC.ToBitmap()));
                                }
                            }
                        }
                        else if (AL.TargetApplication.ToUpper() == AD.getApplicationName().ToUpper())
                        {
                            String CAPTION;
                            ApplicationHelper appSource = Nexus.getApplicationHelper(AL.SourceApplication);
                            ApplicationHelper appTarget = Nexus.getApplicationHelper(AL.TargetApplication);
                            if (appSource != null && appTarget != null)
                            {
                                CAPTION = appSource.ApplicationName;
                                CAPTION += " (" + AL.SourceCaption.getTranslation();
                                CAPTION += " <-> " + AL.TargetCaption.getTranslation();
                                CAPTION += ")";
                                StructureNode node = tvLinks.addNode(CAPTION, false);
                                node.SortKey = node.Text;
                                node.Tag = AL;
                                System.Drawing.Icon IC = Nexus.getIcon(appSource.ApplicationName);
                                if (IC != null)
                                {
                                    node.addIcon(StructureIcon.create(Session, IC.ToBitmap()));
                                }
                            }
                        }
                    }
                }
                tvLinks.Display();
            }
        }

        /// <summary>
        /// Loads the activated link's values into the option controls. A node whose Tag is not an
        /// ApplicationLink changes nothing and leaves the controls as they were.
        /// </summary>
        private void tvLinks_NodeActivateEvent(StructureNode SN)
        {
            if (SN == null)
            {
                enableLinkDefs(false);
            }
            else if (SN.Tag is ApplicationLink)
            {
                // Setting the controls below fires their CheckedChanged handlers, and this flag
                // keeps those handlers from writing the values back.
                BusyLoading = true;
                ApplicationLink AL = (ApplicationLink)SN.Tag;
                enableLinkDefs(true);
                txtSourceLinkName.Text = AL.Source_LinkName;
                txtTargetLinkName.Text = AL.Target_LinkName;
                // Most options come from the underlying definition AL.Link, while the two
                // FurtherView boxes come from the ApplicationLink itself, mirroring where the
                // change handlers write.
                chkSourceLivesFromTarget.Checked = AL.Link.Source_LivesFromTarget;
                chkTargetLivesFromSource.Checked = AL.Link.Target_LivesFromSource;
                chkSourceMandatory.Checked = AL.Link.Source_Mandatory;
                chkTargetMandatory.Checked = AL.Link.Target_Mandatory;
                chkSourceMultiresult.Checked = AL.Link.Source_MultiResult;
                chkTargetMultiresult.Checked = AL.Link.Target_MultiResult;
                chkSourceFV.Checked = AL.Source_ShowInTab;
                chkTargetFV.Checked = AL.Target_ShowInTab;

                // A behaviour outside the three cases leaves the radios as they were.
                switch (AL.Link.Source_DuplicationBehavior)
                {
                    case DBCAPI.DBLinkDefinition.DuplicationBehavior.Duplicate: rbSourceDuplicate.Checked = true;
                        break;
                    case DBCAPI.DBLinkDefinition.DuplicationBehavior.Keep:  rbSourceKeep.Checked = true;
                        break;
                    case DBCAPI.DBLinkDefinition.DuplicationBehavior.None: rbSourceNone.Checked = true;
                        break;
                }
                switch (AL.Link.Target_DuplicationBehavior)
                {
                    case DBCAPI.DBLinkDefinition.DuplicationBehavior.Duplicate: rbTargetDuplicate.Checked = true;
                        break;
                    case DBCAPI.DBLinkDefinition.DuplicationBehavior.Keep: rbTargetKeep.Checked = true;
                        break;
                    case DBCAPI.DBLinkDefinition.DuplicationBehavior.None: rbTargetNone.Checked = true;
                        break;
                }
                // Cleared only at the end, once every control holds the link's values.
                BusyLoading = false;
            }
        }

        /// <summary>
        /// The user editor is created on the first click and reused after that. Each click reloads
        /// its user list and opens it on the current user.
        /// </summary>
        private void bttnUsers_Click(object sender, EventArgs e)
        {
            if (frmUsers == null)
            {
                frmUsers = new frmUserEditor(Session);
            }
            frmUsers.reloadUsers();
            frmUsers.edit(Session.CurrentUser);
        }

        /// <summary>
        /// Unlike the other check boxes, the FurtherView flags are stored on the ApplicationLink
        /// itself rather than on its definition.
        /// </summary>
        private void chkSourceFV_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Source_ShowInTab = chkSourceFV.Checked;
                }
            }
        }

        private void chkTargetFV_CheckedChanged(object sender, EventArgs e)
        {
            if (!BusyLoading)
            {
                StructureNode SN = tvLinks.getActiveNode();
                if (SN != null && SN.Tag is ApplicationLink)
                {
                    ((ApplicationLink)SN.Tag).Target_ShowInTab = chkTargetFV.Checked;
                }
            }
        }

        #region Variables
        /// <summary>
        /// Set by the constructor. All persistence, helper lookups and colouring go through these
        /// three.
        /// </summary>
        private Session Session;
        private Nexus Nexus;
        private DBGUIApp DBGUIApp;
        /// <summary>
        /// Node under the pointer at the last mouse-up in either tree. It only decides whether a
        /// Delete item is offered.
        /// </summary>
        private StructureNode CurrentNode;
        /// <summary>
        /// True only while tvLinks_NodeActivateEvent copies a link into the controls; every option
        /// change handler tests it.
        /// </summary>
        private bool BusyLoading = false;
        /// <summary>
        /// Created on the first click of the users button and kept for the life of this form.
        /// </summary>
        private frmUserEditor frmUsers; 
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components;

        private StructureViewCtrl tvApplications;
        private System.Windows.Forms.GroupBox grpMain;
        private System.Windows.Forms.GroupBox grpLinks;
        private StructureViewCtrl tvLinks;
        private ApplicationSupport.ClickButton bttnCancel;
        private ApplicationSupport.ClickButton bttnOK;
        private System.Windows.Forms.GroupBox grpTargetOptions;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rbTargetDuplicate;
        private System.Windows.Forms.RadioButton rbTargetKeep;
        private System.Windows.Forms.RadioButton rbTargetNone;
        private System.Windows.Forms.CheckBox chkTargetLivesFromSource;
        private System.Windows.Forms.CheckBox chkTargetMultiresult;
        private System.Windows.Forms.CheckBox chkTargetMandatory;
        private System.Windows.Forms.GroupBox grpSourceOptions;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.RadioButton rbSourceDuplicate;
        private System.Windows.Forms.RadioButton rbSourceKeep;
        private System.Windows.Forms.RadioButton rbSourceNone;
        private System.Windows.Forms.CheckBox chkSourceLivesFromTarget;
        private System.Windows.Forms.CheckBox chkSourceMultiresult;
        private System.Windows.Forms.CheckBox chkSourceMandatory;
        private System.Windows.Forms.Label lblTargetName;
        private System.Windows.Forms.Label lblSourceName;
        private ApplicationSupport.TransparentTextBox txtTargetLinkName;
        private ApplicationSupport.TransparentTextBox txtSourceLinkName;
        private ApplicationSupport.ClickButton bttnSourceCaption;
        private ApplicationSupport.ClickButton bttnTargetCaption;
        /// <summary>
        /// Shared by both trees; each mouse-up clears and refills it before showing it.
        /// </summary>
        private ContextMenu contextMenu1;
        private Label lblToolTip;
        private ClickButton bttnUsers;
        private CheckBox chkTargetFV;
        private CheckBox chkSourceFV;
        #endregion
    }
}

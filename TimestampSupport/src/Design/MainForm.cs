/*
 * Runs a single-window tool that checks a local installation, shows the findings in a styled
 * read-only console, and then applies whichever fixes are missing. A click on the action image
 * runs RunDiagnostic on a worker task. Its DiagnosticRunResult becomes the form state
 * (_diagnosticStatus, _diagnosticResult), from which RefreshView, through the Can* predicates and
 * GetActionImageType, decides what the image, cursor and settings button show. When NeedsUpdate
 * holds, the next click runs ExecuteUpdates on a worker task, and CompleteUpdates merges its
 * outcome back and diagnoses again. Connection settings can also be edited on their own through
 * ConnectionSettingsOperation, whose dialog is marshalled to the UI thread, while _runningAction
 * acts as the single busy flag throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using TimestampSupport.Diagnostic;
using TimestampSupport.Operations.Cert;
using TimestampSupport.Operations.Config;
using TimestampSupport.Operations.Module;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport.Design
{
	/// <summary>メインフォーム</summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Selects the bitmap shown in the action image; the Highlight variants appear on mouse
		/// hover and while the matching action runs.
		/// </summary>
		private enum ActionImageType
		{
			Diagnostic,
			DiagnosticHighlight,
			Update,
			UpdateHighlight,
			Latest,
		}

		/// <summary>
		/// Outcome of the connection step in an update run; NotExecuted is the default value and is
		/// kept when the step is skipped or its configurator returns a failure code.
		/// </summary>
		private enum ConnectionSettingsResult
		{
			NotExecuted,

			Updated,

			Unchanged,

			Canceled,
		}

		/// <summary>
		/// One coloured, optionally bold run of text; the params overload of AddMessage writes
		/// several of these on a single console line.
		/// </summary>
		private class ConsoleMessagePart
		{
			public string Message { get; }

			public Color Color { get; }

			public bool Bold { get; }

			public ConsoleMessagePart(string message, Color color, bool bold = false)
			{
				Message = message;
				Color = color;
				Bold = bold;
			}
		}

		/// <summary>
		/// Form-level diagnostic state. NotRun and Failed let the diagnostic be started again,
		/// PscanNotExist and NotSupportedVersion hide the action image, and only Succeeded allows
		/// updates and connection settings.
		/// </summary>
		private enum DiagnosticStatus
		{
			NotRun,

			Succeeded,

			PscanNotExist,

			NotSupportedVersion,

			Failed,
		}

		/// <summary>
		/// Pairs a status with a DiagnosticResult so the form never holds a status without a result
		/// object; the factories build placeholder results for the statuses other than Succeeded.
		/// </summary>
		private class DiagnosticRunResult
		{
			public DiagnosticStatus Status { get; }

			public DiagnosticResult DiagnosticResult { get; }

			private DiagnosticRunResult(DiagnosticStatus status, DiagnosticResult diagnosticResult)
			{
				Status = status;
				DiagnosticResult = diagnosticResult;
			}

			public static DiagnosticRunResult Succeeded(DiagnosticResult diagnosticResult)
			{
				return new DiagnosticRunResult(DiagnosticStatus.Succeeded, diagnosticResult);
			}

			public static DiagnosticRunResult PscanNotExist()
			{
				return new DiagnosticRunResult(
					DiagnosticStatus.PscanNotExist,
					new DiagnosticResult() { PscanServInstalled = false });
			}

			/// <summary>
			/// Unlike the other placeholders, this one marks the installation as present, because
			/// RunDiagnostic reaches the version check only after the installation check has
			/// passed.
			/// </summary>
			public static DiagnosticRunResult NotSupportedVersion()
			{
				return new DiagnosticRunResult(
					DiagnosticStatus.NotSupportedVersion,
					new DiagnosticResult() { PscanServInstalled = true });
			}

			public static DiagnosticRunResult Failed()
			{
				return new DiagnosticRunResult(
					DiagnosticStatus.Failed,
					new DiagnosticResult() { PscanServInstalled = false });
			}
		}

		/// <summary>
		/// Runs the standalone connection-settings flow on a worker thread. The caller supplies the
		/// editing delegate, which must be able to show UI from that thread (the form passes
		/// ShowTimestampSettingDialog). The outcome is exposed through Succeeded and
		/// ConnectionSettingsCanceled for CompleteConnectionSettings to read.
		/// </summary>
		private class ConnectionSettingsOperation
		{
			private readonly DiagnosticResult _diagnosticResult;
			private readonly Func<TimestampServerSettings, TimestampServerSettings> _editTimestampServerSettings;

			public bool ConnectionSettingsCanceled { get; private set; }

			/// <summary>
			/// Settable from outside so that CompleteConnectionSettings can mark the run failed
			/// when Task.Run itself throws.
			/// </summary>
			public bool Succeeded { get; set; }

			public ConnectionSettingsOperation(
				DiagnosticResult diagnosticResult,
				Func<TimestampServerSettings, TimestampServerSettings> editTimestampServerSettings)
			{
				_diagnosticResult = diagnosticResult;
				_editTimestampServerSettings = editTimestampServerSettings;
				ConnectionSettingsCanceled = false;
				Succeeded = true;
			}

			public void Run()
			{
				Logger.Info("タイムスタンプサーバーへの接続情報設定を開始します。");

				// Both flags are reset at the start of each Run, so an instance does not carry a
				// previous outcome.
				Succeeded = true;
				ConnectionSettingsCanceled = false;

				string description = App.ConfigureTimestampServerConnectionDescription;
				Logger.Info(description + " ... 開始");

				int result;
				// Exceptions become E_Fatal here, so the caller's own catch only sees errors
				// raised outside this method.
				try
				{
					result = ConfigureTimestampServerConnection();
				}
				catch (Exception ex)
				{
					Logger.Error("設定中に予期せぬエラーが発生しました。", ex);
					result = App.ExitCode.E_Fatal;
				}

				// Maps the code: OK counts as applied, I_ActionSkipped counts as canceled but
				// still successful, and any other code counts as failure, with
				// ConnectionSettingsCanceled left as the inner method set it.
				if (result == App.ExitCode.OK)
				{
					Logger.Info(description + " ... 成功");
					ConnectionSettingsCanceled = false;
				}
				else if (result == App.ExitCode.I_ActionSkipped)
				{
					Logger.Info(description + " ... スキップ");
					ConnectionSettingsCanceled = true;
				}
				else
				{
					Logger.Error($"{description} ... 失敗({result})");
					Succeeded = false;
				}
			}

			private int ConfigureTimestampServerConnection()
			{
				// With more than one server setting in the configuration, nothing is read or shown
				// and the run counts as skipped; CompleteConnectionSettings then logs the
				// dedicated multiple-settings message.
				if (_diagnosticResult != null
					&& _diagnosticResult.UseMultipleTimestampSetting)
				{
					// config.xmlにタイムスタンプサーバー設定が複数存在する場合はキャンセル(中断)する。
					ConnectionSettingsCanceled = true;
					return App.ExitCode.I_ActionSkipped;
				}

				ConnectionSettingsCanceled = false;

				// Reads the current settings from the configuration file under the install
				// directory so the dialog opens prefilled.
				var currentSettings = TimestampServerSettings.LoadConfigForBasic(Path.Combine(Installation.InstallDir, Installation.ConfigXmlRelativePath));
				// The delegate blocks until the dialog closes and returns null for any result
				// other than OK.
				var updatedSettings = _editTimestampServerSettings(currentSettings);

				// ダイアログのキャンセル
				if (updatedSettings == null)
				{
					ConnectionSettingsCanceled = true;
					return App.ExitCode.I_ActionSkipped;
				}

				// Unchanged values with no basicAuth file recorded need no write. Example: the
				// user presses OK without edits on an installation whose settings have
				// IsBasicAuthFile false; the result is OK and the configurator never runs.
				if (currentSettings.IsSame(updatedSettings) && !currentSettings.IsBasicAuthFile)
				{
					// 値が同じであり、case記録のbasicAuth.fileが未設定であれば処理を更新する必要がない
					if (CommonUtil.DiffVersions(Installation.ProductVersion, "6.0.6") >= 0)
					{
						TimestampServerSettings.RemoveBasicAuthFile();
					}
					return App.ExitCode.OK;
				}

				var runner = new TimestampConfigurator();
				var result = runner.Run(updatedSettings);
				// A skip reported by the configurator itself is treated like a dialog cancel.
				ConnectionSettingsCanceled = result == App.ExitCode.I_ActionSkipped;
				return result;
			}
		}

		/// <summary>
		/// Fields rather than properties, because ExecuteUpdates passes Succeeded and NeedRestart
		/// by ref into InstallVisualCRuntime. Succeeded starts true and is only ever lowered by a
		/// failing step.
		/// </summary>
		private class UpdateProcessResult
		{
			public bool Succeeded = true;
			public bool NeedRestart;
			public bool ModuleUpdated;
			public bool CertificateUpdated;
			public ConnectionSettingsResult ConnectionSettingsResult;
		}

		private enum RunningAction
		{
			None,

			Diagnose,

			ApplyUpdates,

			ConfigureConnection,
		}

		/// <summary>
		/// The only busy indicator. Each start method sets it before background work begins, and
		/// each completion method clears it; the Can* checks and FormClosing both depend on it.
		/// </summary>
		private RunningAction _runningAction = RunningAction.None;

		/// <summary>
		/// Shared between threads: ExecuteUpdates reads it on the worker thread, while
		/// ApplyUpdateResult and ApplyConnectionSettingsResult patch it in place on the UI thread.
		/// </summary>
		private DiagnosticResult _diagnosticResult;
		private DiagnosticStatus _diagnosticStatus;
		/// <summary>
		/// True while the pointer is over the action image; it only affects which image variant
		/// GetActionImageType picks.
		/// </summary>
		private bool _hoverAction;
		/// <summary>
		/// Created the first time a bold message is written, then reused; it is released in
		/// Dispose.
		/// </summary>
		private Font _boldFont;

		/// <summary>
		/// 必要な、デザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label lblTitle;
		private RichTextBox rtxConsole;
		private Button btnConnectionSettings;
		private Timer PscanLaunchCheckTimer;
		private Label lblDescription;
		private Label lblDescription2;
		private PictureBox picAction;
		private PictureBox picTitle;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel lblStatusSpacer;
		private ToolStripStatusLabel lblStatus;

		/// <summary>コンストラクタ</summary>
		public MainForm()
		{
			InitializeComponent();
			// Fixes the start size as the minimum, replacing the smaller MinimumSize set in
			// InitializeComponent.
			MinimumSize = Size;
			// Applies the NotRun state: the diagnostic image is shown and clickable, and the
			// settings button is hidden.
			RefreshView();
		}

		private void SetActionImage(ActionImageType imageType)
		{
			// Values outside the enum throw instead of leaving the previous image in place.
			switch (imageType)
			{
				case ActionImageType.Diagnostic:
					picAction.Image = Properties.Resources.DiagnosticImage;
					return;
				case ActionImageType.DiagnosticHighlight:
					picAction.Image = Properties.Resources.DiagnosticHighlightImage;
					return;
				case ActionImageType.Update:
					picAction.Image = Properties.Resources.UpdateImage;
					return;
				case ActionImageType.UpdateHighlight:
					picAction.Image = Properties.Resources.UpdateHighlightImage;
					return;
				case ActionImageType.Latest:
					picAction.Image = Properties.Resources.LatestImage;
					return;
				default:
					throw new ArgumentOutOfRangeException("imageType");
			}
		}

		private void RefreshView()
		{
			var busy = IsBusy();
			UseWaitCursor = busy;

			// The settings button is shown only when CanConfigureConnection holds, and it is
			// enabled exactly when shown.
			btnConnectionSettings.Visible = CanConfigureConnection();
			btnConnectionSettings.Enabled = btnConnectionSettings.Visible;

			picAction.Visible = CanShowAction();
			// The image stays enabled only while a click would start something; after a clean
			// diagnostic neither predicate holds, so the image is inert.
			var canRunAction = CanRunDiagnostic() || CanApplyUpdates();
			picAction.Enabled = canRunAction;
			// Cursor priority: a wait cursor while busy, a hand when a click starts an action, and
			// the default otherwise.
			picAction.Cursor = busy
				? Cursors.WaitCursor
				: canRunAction
					? Cursors.Hand
					: Cursors.Default;

			// The previous image is disposed only after the new one is assigned, so the control
			// never holds a disposed bitmap.
			var oldImage = picAction.Image;
			SetActionImage(GetActionImageType());
			oldImage?.Dispose();
			picAction.Refresh();
		}

		/// <summary>
		/// Every change of _runningAction goes through here so the view follows immediately.
		/// </summary>
		private void SetRunningAction(RunningAction runningAction)
		{
			_runningAction = runningAction;
			RefreshView();
		}

		private void ClearRunningAction()
		{
			SetRunningAction(RunningAction.None);
		}

		/// <summary>
		/// Precedence: a running action comes first (the diagnostic highlight for Diagnose, the
		/// update highlight for update and connection work), then pending updates, then the
		/// finished state, and otherwise the diagnostic button. Example: after a Succeeded
		/// diagnostic with CertInstalled false, CanApplyUpdates holds and the update image shows.
		/// </summary>
		private ActionImageType GetActionImageType()
		{
			if (IsBusy())
			{
				return _runningAction == RunningAction.Diagnose
					? ActionImageType.DiagnosticHighlight
					: ActionImageType.UpdateHighlight;
			}

			if (CanApplyUpdates())
			{
				return _hoverAction ? ActionImageType.UpdateHighlight : ActionImageType.Update;
			}

			// A Succeeded result with nothing to do yields the Latest image; the not-installed and
			// unsupported statuses count as problems, but CanShowAction hides the image for them
			// anyway.
			if (DiagnosticCompleted()
				&& !DiagnosticHasProblem())
			{
				return ActionImageType.Latest;
			}

			return _hoverAction ? ActionImageType.DiagnosticHighlight : ActionImageType.Diagnostic;
		}

		private bool DiagnosticCompleted()
		{
			return _diagnosticStatus != DiagnosticStatus.NotRun;
		}

		private bool IsBusy()
		{
			return _runningAction != RunningAction.None;
		}

		private bool CanRunDiagnostic()
		{
			// Diagnosis is offered before the first run and again after Failed, but never after
			// Succeeded or the not-installed and unsupported statuses.
			return !IsBusy() && (!DiagnosticCompleted() || _diagnosticStatus == DiagnosticStatus.Failed);
		}

		private bool CanShowAction()
		{
			// While busy, the image stays visible even if the current status would hide it, so the
			// running highlight can show.
			if (IsBusy())
			{
				return true;
			}

			return _diagnosticStatus != DiagnosticStatus.PscanNotExist
				&& _diagnosticStatus != DiagnosticStatus.NotSupportedVersion;
		}

		private bool CanApplyUpdates()
		{
			return !IsBusy()
				&& _diagnosticStatus == DiagnosticStatus.Succeeded
				&& NeedsUpdate(_diagnosticResult);
		}

		private bool DiagnosticHasProblem()
		{
			// Before any run nothing counts as a problem. After a run, any status other than
			// Succeeded is a problem, and Succeeded is a problem only when NeedsUpdate holds.
			if (!DiagnosticCompleted())
			{
				return false;
			}

			return _diagnosticStatus != DiagnosticStatus.Succeeded
				|| NeedsUpdate(_diagnosticResult);
		}

		private bool NeedsUpdate(DiagnosticResult diagnosticResult)
		{
			// No result, or a result without UseVelbebexTS, never needs updates. Otherwise one
			// missing item is enough: for example, module and certificate in order but
			// ConnectionConfigured false gives true.
			if (diagnosticResult == null
				|| !diagnosticResult.UseVelbebexTS)
			{
				return false;
			}

			return !diagnosticResult.ModuleInstalled
				|| !diagnosticResult.CertInstalled
				|| diagnosticResult.CertInstalledWrongPosition
				|| !diagnosticResult.ConnectionConfigured;
		}

		private bool CanConfigureConnection()
		{
			// Because DiagnosticHasProblem must be false, the standalone settings button appears
			// only once everything is already up to date.
			return !IsBusy()
				&& _diagnosticStatus == DiagnosticStatus.Succeeded
				&& _diagnosticResult != null
				&& _diagnosticResult.UseVelbebexTS
				&& !DiagnosticHasProblem();
		}

		private void ClearDiagnosticState()
		{
			_diagnosticStatus = DiagnosticStatus.NotRun;
			_diagnosticResult = null;
		}

		private void SetDiagnosticResult(DiagnosticRunResult result)
		{
			// Both fields are replaced together; the result object is adopted as is and later
			// patched in place.
			_diagnosticStatus = result.Status;
			_diagnosticResult = result.DiagnosticResult;
		}

		private void ApplyUpdateResult(UpdateProcessResult updateResult, bool succeeded)
		{
			// Marks items as done for steps that reported OK, without diagnosing again; nothing is
			// patched when the run failed, a restart is pending, or no result is cached.
			if (!succeeded
				|| updateResult.NeedRestart
				|| _diagnosticResult == null)
			{
				return;
			}

			if (updateResult.ModuleUpdated)
			{
				_diagnosticResult.ModuleInstalled = true;
			}

			if (updateResult.CertificateUpdated)
			{
				_diagnosticResult.CertInstalled = true;
				_diagnosticResult.CertInstalledWrongPosition = false;
			}

			// Both Updated and Unchanged mean the connection is now set, so either one marks it
			// configured.
			if (updateResult.ConnectionSettingsResult == ConnectionSettingsResult.Updated
				|| updateResult.ConnectionSettingsResult == ConnectionSettingsResult.Unchanged)
			{
				_diagnosticResult.ConnectionConfigured = true;
				_diagnosticResult.UseMultipleTimestampSetting = false;
			}
		}

		private void ApplyConnectionSettingsResult(ConnectionSettingsOperation operation)
		{
			// Does the same patch for the standalone flow: only a successful, non-canceled run
			// marks the connection configured.
			if (!operation.Succeeded
				|| operation.ConnectionSettingsCanceled
				|| _diagnosticResult == null)
			{
				return;
			}

			_diagnosticResult.ConnectionConfigured = true;
			_diagnosticResult.UseMultipleTimestampSetting = false;
		}

		/// <summary>メインフォーム_Load</summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			// Starts polling for a running host process every 500 ms, the interval set in
			// InitializeComponent.
			PscanLaunchCheckTimer.Start();
		}

		/// <summary>画像クリック</summary>
		private async void picAction_Click(object sender, EventArgs e)
		{
			// The running-process check comes first, so a detected launch blocks both diagnosis
			// and updates.
			if (!CanRunAction())
			{
				return;
			}

			// Diagnosis takes priority. The two predicates never hold together, since
			// CanApplyUpdates needs Succeeded and CanRunDiagnostic excludes it.
			if (CanRunDiagnostic())
			{
				await StartDiagnosticAsync();
			}
			else if (CanApplyUpdates())
			{
				await ApplyUpdatesAsync();
			}
		}

		private bool CanRunAction()
		{
			// Returns true until a launch has been seen. From then on every action shows a warning
			// and is refused, because nothing here resets the flag.
			if (!Installation.PscanServLaunched)
			{
				return true;
			}

			MessageBox.Show(this, Properties.Resources.PscanLaunchedMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>タイムスタンプ設定</summary>
		private void btnConnectionSettings_Click(object sender, EventArgs e)
		{
			if (!CanRunAction())
			{
				return;
			}

			StartConnectionSettings();
		}

		/// <summary>メインフォーム_Closing</summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing is refused while an action runs, for user, task manager, owner and
			// application-exit requests; other close reasons, such as a system shutdown, pass
			// through.
			switch (e.CloseReason)
			{
				case CloseReason.UserClosing:
				case CloseReason.TaskManagerClosing:
				case CloseReason.FormOwnerClosing:
				case CloseReason.ApplicationExitCall:
					// Diagnose gets its own message; any other running action, connection settings
					// included, gets the update message.
					if (_runningAction == RunningAction.Diagnose)
					{
						MessageBox.Show(this, Properties.Resources.DiagnosticTimestampMessage, Properties.Resources.DiagnosticTimestampTitle);
						e.Cancel = true;
					}
					else if (_runningAction != RunningAction.None)
					{
						MessageBox.Show(this, Properties.Resources.UpdateTimestampMessage, Properties.Resources.UpdateTimestampTitle);
						e.Cancel = true;
					}
					return;
				default:
					return;
			}
		}

		/// <summary>PscanLaunchCheckTimer_Tick</summary>
		private void PscanLaunchCheckTimer_Tick(object sender, EventArgs e)
		{
			// Once a running process is seen, the flag is set and polling stops for good;
			// CanRunAction then reads the flag.
			if (Installation.IsPscanServRunning())
			{
				Installation.PscanServLaunched = true;
				PscanLaunchCheckTimer.Stop();
				Logger.Warn("PscanServ/PscanServUIの実行を検知しました。");
			}
		}

		/// <summary>コンソールにメッセージを追加します。</summary>
		/// <param name="message">メッセージ</param>
		/// <param name="bold">真を指定すると太字で表示する。</param>
		private void AddMessage(string message, bool bold = false)
		{
			// Uses the console's default text colour.
			AddMessage(message, rtxConsole.ForeColor, bold);
		}

		private void AddMessage(params ConsoleMessagePart[] parts)
		{
			// A null array writes nothing, not even the line break; null parts inside the array
			// are skipped, but the line break is still written.
			if (parts == null)
			{
				return;
			}

			foreach (var part in parts)
			{
				if (part == null)
				{
					continue;
				}

				AppendMessagePart(part.Message, part.Color, part.Bold);
			}

			rtxConsole.AppendText("\n");
			// Resetting the style after the line break keeps later text from inheriting the last
			// part's colour or font.
			ResetMessageStyle();
			rtxConsole.Refresh();
		}

		/// <summary>ステータスメッセージを設定します。</summary>
		private void SetStatusMessage(string message)
		{
			lblStatus.Text = message;
			// Refresh paints the new text at once instead of waiting for the message loop.
			statusStrip.Refresh();
		}

		/// <summary>コンソールにメッセージを追加します。</summary>
		/// <param name="message">メッセージ</param>
		/// <param name="color">表示色</param>
		/// <param name="bold">真を指定すると太字で表示する。</param>
		private void AddMessage(string message, Color color, bool bold = false)
		{
			AppendMessagePart(message, color, bold);

			rtxConsole.AppendText("\n");
			ResetMessageStyle();
			rtxConsole.Refresh();
		}

		private void AppendMessagePart(string message, Color color, bool bold)
		{
			// Moving the caret to the end with an empty selection makes the colour and font
			// settings apply to the text appended next.
			rtxConsole.SelectionStart = rtxConsole.Text.Length;
			rtxConsole.SelectionLength = 0;
			rtxConsole.SelectionColor = color;
			// The bold font is built once from the console font and cached in _boldFont.
			rtxConsole.SelectionFont = bold ? (_boldFont ?? (_boldFont = new Font(rtxConsole.Font, FontStyle.Bold))) : rtxConsole.Font;
			rtxConsole.AppendText(message);
		}

		private void ResetMessageStyle()
		{
			rtxConsole.SelectionColor = rtxConsole.ForeColor;
			rtxConsole.SelectionFont = rtxConsole.Font;
		}

		/// <summary>コンソールのメッセージをクリアします。</summary>
		private void ClearMessage()
		{
			// The console is made writable only for the deletion and is set read-only again
			// afterwards.
			rtxConsole.ReadOnly = false;
			rtxConsole.SelectionStart = 0;
			// Selects the whole text so the empty assignment below removes all of it.
			rtxConsole.SelectionLength = rtxConsole.Text.Length;
			rtxConsole.SelectedText = string.Empty;
			rtxConsole.ReadOnly = true;
		}

		private void Action_MouseEnter(object sender, EventArgs e)
		{
			// Hover only changes the image variant; GetActionImageType ignores it while busy and
			// after a clean result.
			_hoverAction = true;
			RefreshView();
		}

		private void Action_MouseLeave(object sender, EventArgs e)
		{
			_hoverAction = false;
			RefreshView();
		}

		/// <summary>使用されているリソースに後処理を実行します。</summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				// The cached bold font is released together with the designer components.
				_boldFont?.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.lblTitle = new System.Windows.Forms.Label();
			this.rtxConsole = new System.Windows.Forms.RichTextBox();
			this.btnConnectionSettings = new System.Windows.Forms.Button();
			this.PscanLaunchCheckTimer = new System.Windows.Forms.Timer(this.components);
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblDescription2 = new System.Windows.Forms.Label();
			this.picAction = new System.Windows.Forms.PictureBox();
			this.picTitle = new System.Windows.Forms.PictureBox();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.lblStatusSpacer = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			((System.ComponentModel.ISupportInitialize)(this.picAction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picTitle)).BeginInit();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.Font = new System.Drawing.Font("MS UI Gothic", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblTitle.Location = new System.Drawing.Point(120, 35);
			this.lblTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(340, 24);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "タイムスタンプ ご利用環境の診断";
			// 
			// rtxConsole
			// 
			this.rtxConsole.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rtxConsole.BackColor = System.Drawing.Color.White;
			this.rtxConsole.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.rtxConsole.Location = new System.Drawing.Point(69, 248);
			this.rtxConsole.Margin = new System.Windows.Forms.Padding(4);
			this.rtxConsole.Name = "rtxConsole";
			this.rtxConsole.ReadOnly = true;
			this.rtxConsole.Size = new System.Drawing.Size(815, 309);
			this.rtxConsole.TabIndex = 1;
			this.rtxConsole.TabStop = false;
			this.rtxConsole.Text = "";
			// 
			// btnConnectionSettings
			// 
			this.btnConnectionSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnConnectionSettings.Enabled = false;
			this.btnConnectionSettings.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.btnConnectionSettings.Location = new System.Drawing.Point(696, 192);
			this.btnConnectionSettings.Margin = new System.Windows.Forms.Padding(4);
			this.btnConnectionSettings.Name = "btnConnectionSettings";
			this.btnConnectionSettings.Size = new System.Drawing.Size(189, 40);
			this.btnConnectionSettings.TabIndex = 4;
			this.btnConnectionSettings.Text = "タイムスタンプ設定";
			this.btnConnectionSettings.UseVisualStyleBackColor = true;
			this.btnConnectionSettings.Visible = false;
			this.btnConnectionSettings.Click += new System.EventHandler(this.btnConnectionSettings_Click);
			// 
			// PscanLaunchCheckTimer
			// 
			this.PscanLaunchCheckTimer.Interval = 500;
			this.PscanLaunchCheckTimer.Tick += new System.EventHandler(this.PscanLaunchCheckTimer_Tick);
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.lblDescription.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblDescription.Location = new System.Drawing.Point(67, 89);
			this.lblDescription.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
			this.lblDescription.Size = new System.Drawing.Size(774, 31);
			this.lblDescription.TabIndex = 5;
			this.lblDescription.Text = "アマノタイムスタンプサービス3161は、より高い安全性を確保するために仕様の更新が予定されています。";
			// 
			// lblDescription2
			// 
			this.lblDescription2.AutoSize = true;
			this.lblDescription2.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblDescription2.Location = new System.Drawing.Point(64, 118);
			this.lblDescription2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblDescription2.Name = "lblDescription2";
			this.lblDescription2.Padding = new System.Windows.Forms.Padding(0, 6, 0, 6);
			this.lblDescription2.Size = new System.Drawing.Size(692, 31);
			this.lblDescription2.TabIndex = 6;
			this.lblDescription2.Text = "本診断ツールは、お客様の環境に最新のセキュリティ基準が適用されているかを確認します。";
			// 
			// picAction
			// 
			this.picAction.Image = ((System.Drawing.Image)(resources.GetObject("picAction.Image")));
			this.picAction.Location = new System.Drawing.Point(56, 178);
			this.picAction.Margin = new System.Windows.Forms.Padding(4);
			this.picAction.Name = "picAction";
			this.picAction.Size = new System.Drawing.Size(213, 65);
			this.picAction.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picAction.TabIndex = 7;
			this.picAction.TabStop = false;
			this.picAction.Click += new System.EventHandler(this.picAction_Click);
			this.picAction.MouseEnter += new System.EventHandler(this.Action_MouseEnter);
			this.picAction.MouseLeave += new System.EventHandler(this.Action_MouseLeave);
			// 
			// picTitle
			// 
			this.picTitle.Image = ((System.Drawing.Image)(resources.GetObject("picTitle.Image")));
			this.picTitle.Location = new System.Drawing.Point(56, 25);
			this.picTitle.Margin = new System.Windows.Forms.Padding(4);
			this.picTitle.Name = "picTitle";
			this.picTitle.Size = new System.Drawing.Size(61, 44);
			this.picTitle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picTitle.TabIndex = 8;
			this.picTitle.TabStop = false;
			// 
			// statusStrip
			// 
			this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatusSpacer,
            this.lblStatus});
			this.statusStrip.Location = new System.Drawing.Point(0, 618);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
			this.statusStrip.Size = new System.Drawing.Size(963, 22);
			this.statusStrip.TabIndex = 9;
			// 
			// lblStatusSpacer
			// 
			this.lblStatusSpacer.Name = "lblStatusSpacer";
			this.lblStatusSpacer.Size = new System.Drawing.Size(943, 16);
			this.lblStatusSpacer.Spring = true;
			// 
			// lblStatus
			// 
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(0, 16);
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(963, 640);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.picTitle);
			this.Controls.Add(this.picAction);
			this.Controls.Add(this.lblDescription2);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.btnConnectionSettings);
			this.Controls.Add(this.rtxConsole);
			this.Controls.Add(this.lblTitle);
			this.Icon = Properties.Resources.Logo;
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MinimumSize = new System.Drawing.Size(381, 349);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "タイムスタンプ診断・保守ツール Ver.1.0.1 [2026/06/23]";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.picAction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picTitle)).EndInit();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private async Task StartDiagnosticAsync()
		{
			// Stale results are dropped first, so nothing from the previous run drives the view
			// while this one is in progress.
			ClearDiagnosticState();

			// Setting the busy state before the await disables the image and blocks closing for
			// the whole run.
			SetRunningAction(RunningAction.Diagnose);
			SetStatusMessage("診断中です");

			// Task.Delayを使い、UIスレッドを止めないようにする
			var diagnosticStartTime = DateTime.Now;
			// RunDiagnostic runs on a thread-pool thread; the awaits resume on the UI thread, so
			// CompleteDiagnostic may touch controls.
			try
			{
				// 診断中
				var result = await Task.Run(() =>
				{
					return RunDiagnostic();
				});
				// The result is held back until at least two seconds have passed since the start.
				await ShowDiagnosticProgressAsync(diagnosticStartTime);
				CompleteDiagnostic(result);
			}
			catch (Exception ex)
			{
				// The error path waits the same minimum time, then records Failed, which lets the
				// user start diagnosis again.
				await ShowDiagnosticProgressAsync(diagnosticStartTime);
				ClearMessage();
				SetDiagnosticResult(DiagnosticRunResult.Failed());
				Logger.Error("診断中に予期せぬエラーが発生しました。", ex);
				SetStatusMessage("診断中にエラーが発生しました。");
				ClearRunningAction();
			}
		}

		private async Task ShowDiagnosticProgressAsync(DateTime diagnosticStartTime)
		{
			// Waits out whatever is left of 2000 ms since the start. Example: a run that took 600
			// ms waits another 1400 ms, while one that took 2500 ms gives a negative remainder and
			// returns at once.
			var remainingMilliseconds = 2000 - (int)(DateTime.Now - diagnosticStartTime).TotalMilliseconds;
			if (remainingMilliseconds > 0)
			{
				await Task.Delay(remainingMilliseconds);
			}
		}

		/// <summary>診断処理を実行します。</summary>
		private DiagnosticRunResult RunDiagnostic()
		{
			// StartDiagnosticAsync runs this on a worker thread, but
			// RefreshDiagnosticResultAfterUpdate calls it directly on the UI thread.
			Logger.Info("診断開始");

			// The installation check runs before the version check, so a missing installation
			// never reaches the version comparison.
			if (!Installation.IsPscanServInstalled())
			{
				Logger.Warn("PscanServがインストールされていないか、レジストリが破損しています。");
				return DiagnosticRunResult.PscanNotExist();
			}

			// The accepted range is from 5.9.0 up to but excluding 6.1.0: for example, 6.0.9
			// passes, while 6.1.0 and 5.8.9 are rejected.
			if (CommonUtil.DiffVersions(Installation.ProductVersion, "5.9.0") < 0
				|| CommonUtil.DiffVersions(Installation.ProductVersion, "6.1.0") >= 0)
			{
				// PscanServが5.9.0未満、または6.1.0以上の場合はサポート対象外
				Logger.Warn($"PscanServ{Installation.ProductVersion}はサポート対象外です。");
				return DiagnosticRunResult.NotSupportedVersion();
			}

			// The inspector runs only for supported versions, and its own installed flag is
			// checked again below.
			var diagnostic = new DiagnosticInspector(Installation.InstallDir);
			var result = diagnostic.Inspect();

			if (!result.PscanServInstalled)
			{
				Logger.Warn("PscanServがインストールされていないか、レジストリが破損しています。");
				return DiagnosticRunResult.PscanNotExist();
			}

			return DiagnosticRunResult.Succeeded(result);
		}

		private void CompleteDiagnostic(DiagnosticRunResult result)
		{
			// Clears the previous console output before writing the new findings.
			ClearMessage();

			SetDiagnosticResult(result);

			// RunDiagnostic returns only Succeeded, PscanNotExist or NotSupportedVersion, so the
			// default branch handles Succeeded.
			switch (result.Status)
			{
				case DiagnosticStatus.PscanNotExist:
					AddMessage("PscanServがインストールされていません。");
					SetStatusMessage("診断が完了しました");
					break;
				case DiagnosticStatus.NotSupportedVersion:
					AddMessage($"PscanServ{Installation.ProductVersion}は本ツールのサポート対象外です。");
					SetStatusMessage("診断が完了しました");
					break;
				default:
					LogDiagnosticResult(_diagnosticResult);
					AddDiagnosticResultMessages(_diagnosticResult);

					SetStatusMessage("診断が完了しました");

					// 診断成功時（証明書、モジュール、接続情報が最新のものになっている）の表示
					if (!NeedsUpdate(_diagnosticResult)
						&& _diagnosticResult.PscanServInstalled)
					{
						// This is reached only when nothing is left to update; otherwise
						// AddDiagnosticResultMessages has already ended with the prompt to apply
						// updates.
						AddDiagnosticCompletionMessage(_diagnosticResult);
					}
					break;
			}

			// Ending the busy state last refreshes the view with the new status.
			ClearRunningAction();
		}

		private void AddDiagnosticCompletionMessage(DiagnosticResult diagnosticResult, bool updated = false)
		{
			// タイムスタンプサービス利用有り
			if (diagnosticResult.UseVelbebexTS)
			{
				AddMessage(updated
					? "\n最新のセキュリティ基準が適用されました。"
					: "\n最新のセキュリティ基準が適用されています。");
				return;
			}

			// タイムスタンプサービス利用無し
			AddMessage("\nアマノタイムスタンプサービスを利用していないため対応は不要です。");
		}

		private async Task ApplyUpdatesAsync()
		{
			// The policy dialog must be confirmed before anything changes; declining only redraws
			// the view and leaves the diagnostic state as it was.
			using (var updatePolicyDialog = new UpdatePolicyDialog())
			{
				if (updatePolicyDialog.ShowDialog(this) != DialogResult.OK)
				{
					RefreshView();
					return;
				}
			}

			ClearMessage();
			SetStatusMessage("処理中です。");
			SetRunningAction(RunningAction.ApplyUpdates);

			Exception updateException = null;
			// Preset so CompleteUpdates still gets an object if Task.Run throws; the non-null
			// error then marks the run failed even though Succeeded defaults to true.
			var result = new UpdateProcessResult();

			try
			{
				// ExecuteUpdates runs on a worker thread; its dialog step reaches the UI through
				// Invoke in ShowTimestampSettingDialog.
				result = await Task.Run(() =>
				{
					return ExecuteUpdates();
				});
			}
			catch (Exception ex)
			{
				updateException = ex;
			}

			// Resumes on the UI thread and runs for both normal and exceptional completion.
			CompleteUpdates(result, updateException);
		}

		private void LogDiagnosticResult(DiagnosticResult diagnosticResult)
		{
			// Builds one multi-line log entry with YES or NO for each checked item.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("診断完了");
			sb.AppendLine("  関連モジュール : " + (diagnosticResult.ModuleInstalled ? "YES" : "NO"));
			sb.AppendLine("  アマノタイムスタンプ利用 : " + (diagnosticResult.UseVelbebexTS ? "YES" : "NO"));
			sb.AppendLine("  アマノタイムスタンプ証明書 : " + (diagnosticResult.CertInstalled ? "YES" : "NO"));
			sb.AppendLine("              証明書の誤配置 : " + (diagnosticResult.CertInstalledWrongPosition ? "YES" : "NO"));
			sb.AppendLine("  接続情報設定 : " + (diagnosticResult.ConnectionConfigured ? "YES" : "NO"));

			// 最後の改行文字は除去する
			sb.Length--;

			Logger.Info(sb.ToString());
		}

		private void AddDiagnosticResultMessages(DiagnosticResult diagnosticResult)
		{
			// Writes nothing when UseVelbebexTS is false; otherwise writes one green or orange
			// line per item.
			if (!diagnosticResult.UseVelbebexTS)
			{
				return;
			}

			AddMessage("");
			if (diagnosticResult.ModuleInstalled)
			{
				AddMessage("〆 最新のセキュリティ基準に対応したモジュールがインストールされています。", Color.Green, true);
			}
			else
			{
				AddMessage("△ 最新のセキュリティ基準に対応したモジュールをインストールする必要があります。", Color.DarkOrange);
			}

			// The certificate counts as in order only when it is installed and not in the wrong
			// position, the same rule NeedsUpdate uses.
			if (diagnosticResult.CertInstalled
				&& !diagnosticResult.CertInstalledWrongPosition)
			{
				AddMessage("〆 タイムスタンプサービスの最新のCA証明書がインストールされています。", Color.Green, true);
			}
			else
			{
				AddMessage("△ タイムスタンプサービスの最新のCA証明書をインストールする必要があります。", Color.DarkOrange);
			}

			if (diagnosticResult.ConnectionConfigured)
			{
				AddMessage("〆 タイムスタンプサーバーとの通信は、HTTPS接続用のURLにより暗号化されています。", Color.Green, true);
			}
			else
			{
				AddMessage("△ タイムスタンプサーバーとの通信を暗号化するため、HTTPS接続用のURLを設定する必要があります。", Color.DarkOrange);
			}

			// The prompt to apply updates appears whenever NeedsUpdate holds, which is also when
			// the image switches to the update variant.
			if (NeedsUpdate(_diagnosticResult))
			{
				AddMessage("");
				AddMessage(
					new ConsoleMessagePart("　→ 続いて", Color.Black),
					new ConsoleMessagePart("「更新を反映する」", Color.Red, true),
					new ConsoleMessagePart("を押すと、必要な更新が自動で適用されます", Color.Black));
			}
		}

		/// <summary>接続情報設定を実行します。</summary>
		private async void StartConnectionSettings()
		{
			// The busy state hides the settings button and blocks closing while the dialog is
			// open.
			SetRunningAction(RunningAction.ConfigureConnection);

			// The operation keeps a reference to the current result for its multiple-settings
			// check and uses ShowTimestampSettingDialog as its editor.
			var operation = new ConnectionSettingsOperation(_diagnosticResult, ShowTimestampSettingDialog);
			Exception connectionSettingsException = null;
			try
			{
				// Run catches its own exceptions, so the catch here only sees failures from
				// Task.Run itself.
				await Task.Run(() => operation.Run());
			}
			catch (Exception ex)
			{
				connectionSettingsException = ex;
			}

			CompleteConnectionSettings(operation, connectionSettingsException);
		}

		private void CompleteConnectionSettings(ConnectionSettingsOperation operation, Exception error)
		{
			Logger.Info("タイムスタンプサーバーへの接続情報設定が完了しました。");
			// A thrown error overrides whatever outcome the operation recorded.
			if (error != null)
			{
				Logger.Error("タイムスタンプサーバーへの接続情報設定中に予期せぬエラーが発生しました。", error);
				operation.Succeeded = false;
			}

			// The extraction directory is removed after any successful outcome, canceled ones
			// included, and is kept when the run failed.
			if (operation.Succeeded)
			{
				if (!operation.ConnectionSettingsCanceled)
				{
					Logger.Info("接続情報設定を更新");
				}
				else if (_diagnosticResult != null
					&& _diagnosticResult.UseMultipleTimestampSetting)
				{
					Logger.Info("タイムスタンプサービスの設定が複数検出されたため、接続情報設定をキャンセル");
				}
				else
				{
					Logger.Info("接続情報設定をキャンセル");
				}

				// 証明書ファイルと設定ファイルを保存するディレクトリを削除
				FileUtil.DeleteDirectory(Installation.ResourceExtractDir);
			}
			else
			{
				Logger.Error("タイムスタンプサーバーへの接続情報設定失敗");
			}

			// The patch must come before ClearRunningAction so the refreshed view sees the
			// configured state.
			ApplyConnectionSettingsResult(operation);
			ClearRunningAction();
		}

		private UpdateProcessResult ExecuteUpdates()
		{
			// Runs on a worker thread. The steps run in order: runtime, module, certificate,
			// connection, report. Later steps still run after an earlier one fails, except after
			// the runtime installer, whose failure or restart request ends the run at once.
			var result = new UpdateProcessResult();
			Logger.Info("処理を開始します。");

			// Example of the early exit: exit code 3010 leaves Succeeded true and NeedRestart
			// true, so the extraction directory is deleted and nothing else runs; a failure leaves
			// the directory in place.
			if (!InstallVisualCRuntime(ref result.Succeeded, ref result.NeedRestart))
			{
				if (result.Succeeded)
				{
					FileUtil.DeleteDirectory(Installation.ResourceExtractDir);
				}
				return result;
			}

			int resultCode;
			string description;

			// TimestampモジュールのDLL導入
			if (!_diagnosticResult.ModuleInstalled)
			{
				// The module step runs only when the module was missing at diagnosis time.
				description = App.InstallTimestampModulesDescription;
				Logger.Info($"{description} ... 開始");

				try
				{
					var task = new ModuleUpdater();
					resultCode = task.Run(null);
				}
				catch (Exception ex)
				{
					Logger.Error("処理中に予期せぬエラーが発生しました。", ex);
					resultCode = App.ExitCode.E_Fatal;
				}
				LoggingStepResult(description, resultCode);

				// A skipped step neither fails the run nor counts as an update.
				if (IsFailed(resultCode))
				{
					result.Succeeded = false;
				}
				else if (resultCode == App.ExitCode.OK)
				{
					result.ModuleUpdated = true;
				}
			}

			// アマノタイムスタンプサービスCA証明書導入
			if (_diagnosticResult.UseVelbebexTS)
			{
				// Runs when the certificate is missing or misplaced, matching the rule NeedsUpdate
				// uses.
				if (!_diagnosticResult.CertInstalled
					|| _diagnosticResult.CertInstalledWrongPosition)
				{
					description = App.InstallVelbebexCertificateDescription;
					Logger.Info($"{description} ... 開始");

					try
					{
						var task = new CertificateInstaller();
						resultCode = task.Run(false);
					}
					catch (Exception ex)
					{
						Logger.Error("処理中に予期せぬエラーが発生しました。", ex);
						resultCode = App.ExitCode.E_Fatal;
					}
					LoggingStepResult(description, resultCode);

					if (IsFailed(resultCode))
					{
						result.Succeeded = false;
					}
					else if (resultCode == App.ExitCode.OK)
					{
						result.CertificateUpdated = true;
					}
				}
			}

			// TimestampモジュールのDLL導入の実施結果
			bool needReconfigure = _diagnosticResult.ModuleInstalled || result.ModuleUpdated;

			// The connection step needs the module to be present, either before or after this run.
			// Example: the module was missing and the updater returned I_ActionSkipped, so
			// ModuleUpdated stays false, this step is skipped and ConnectionSettingsResult stays
			// NotExecuted, and CompleteUpdates shows no connection message.
			if (_diagnosticResult.UseVelbebexTS
				&& needReconfigure
				&& !_diagnosticResult.ConnectionConfigured)
			{
				// 3つ目の要件：
				// コンピューターの環境のHTTPSのバージョンが正しいか診断し、適切ではない場合はHTTPSに置換する設定の適用
				description = App.ConfigureTimestampServerConnectionDescription;
				Logger.Info($"{description} ... 開始");

				try
				{
					// The dialog for this step is shown on the UI thread while this worker waits.
					resultCode = ConfigureTimestampServerConnection(ref result.ConnectionSettingsResult);
				}
				catch (Exception ex)
				{
					Logger.Error("処理中に予期せぬエラーが発生しました。", ex);
					resultCode = App.ExitCode.E_Fatal;
				}
				LoggingStepResult(description, resultCode);

				if (IsFailed(resultCode))
				{
					result.Succeeded = false;
				}
			}

			// 診断結果送信
			description = App.SendDiagnosticResultDescription;
			// The report step runs on every run that got past the runtime installer, whatever the
			// earlier steps returned.
			Logger.Info($"{description} ... 開始");

			try
			{
				var reportController = new DiagnosticResultReporter();
				resultCode = reportController.Report(true);
			}
			catch (Exception ex)
			{
				Logger.Error("処理中に予期せぬエラーが発生しました。", ex);
				resultCode = App.ExitCode.E_Fatal;
			}
			LoggingStepResult(description, resultCode);

			if (IsFailed(resultCode))
			{
				result.Succeeded = false;
			}

			// The extraction directory is kept if any step failed.
			if (result.Succeeded)
			{
				// 証明書ファイルと設定ファイルを保存するディレクトリを削除
				FileUtil.DeleteDirectory(Installation.ResourceExtractDir);
			}
			return result;
		}

		private void CompleteUpdates(UpdateProcessResult updateResult, Exception error)
		{
			// A thrown error counts as failure even when Succeeded is still true.
			bool succeeded = updateResult.Succeeded && error == null;
			// Patches first and diagnoses again afterwards; if the new diagnosis throws, the
			// patched values stay in use.
			ApplyUpdateResult(updateResult, succeeded);
			// On success without a restart, the cached result is replaced by a fresh
			// RunDiagnostic, so the later checks of UseMultipleTimestampSetting and NeedsUpdate
			// below read the new result.
			RefreshDiagnosticResultAfterUpdate(succeeded, updateResult.NeedRestart);

			if (error != null)
			{
				Logger.Error("更新処理中に予期せぬエラーが発生しました。", error);
			}

			if (!succeeded)
			{
				AddMessage("\n更新処理に失敗しました。");

				SetStatusMessage("更新処理に失敗しました");
				Logger.Error("処理失敗");
				ClearRunningAction();
				return;
			}

			// A pending restart is reported as an interruption, not a failure; no update lines are
			// printed.
			if (updateResult.NeedRestart)
			{
				AddMessage("\n再起動が必要なため、タイムスタンプ処理に関連するモジュールの更新と接続情報設定を中断しました。", Color.DarkOrange);

				SetStatusMessage("処理を中断しました。");
				Logger.Info("処理中断(再起動が必要)");
				ClearRunningAction();
				return;
			}

			// Collects one line per completed change so they print as a single message block.
			var updateMessages = new List<string>();
			if (updateResult.ModuleUpdated)
			{
				updateMessages.Add("タイムスタンプ処理に関連するモジュールを更新しました。");
			}
			if (updateResult.CertificateUpdated)
			{
				updateMessages.Add("アマノタイムスタンプサービスのCA証明書を更新しました。");
			}

			bool actionCanceled = false;
			string message = null;
			string logging = null;
			// NotExecuted adds no line and is not treated as a cancel.
			switch (updateResult.ConnectionSettingsResult)
			{
				case ConnectionSettingsResult.Updated:
					updateMessages.Add("タイムスタンプ接続情報を更新しました。");
					break;
				case ConnectionSettingsResult.Unchanged:
					updateMessages.Add("タイムスタンプ接続情報を確認しました。");
					break;
				case ConnectionSettingsResult.Canceled:

					actionCanceled = true;

					// Reads the refreshed result to pick the wording.
					if (_diagnosticResult.UseMultipleTimestampSetting)
					{
						message =
							"タイムスタンプサービスの設定が複数検出されたため、接続情報設定がスキップされました。" +
							"\n" +
							"設定を1つに整理して再度実行してください。";
						logging = "タイムスタンプサービスの設定が複数検出されたため、接続情報設定をキャンセル";
					}
					else
					{
						message = "タイムスタンプサーバーへの接続情報設定が必要です。";
						logging = "接続情報設定をキャンセル";
					}
					break;
			}

			if (updateMessages.Count > 0)
			{
				AddMessage("\n" + string.Join("\n", updateMessages));
			}

			// A canceled connection step picks a different status text and adds an orange notice
			// instead of the completion line.
			string statusMessage = actionCanceled ? "更新処理を実行しました" : "更新処理が完了しました";
			SetStatusMessage(statusMessage);
			if (actionCanceled)
			{
				AddMessage(message, Color.DarkOrange);
				Logger.Info(logging);
				ClearRunningAction();
			}
			else
			{
				Logger.Info("処理完了");
				// 更新後の表示
				if (!NeedsUpdate(_diagnosticResult)
						&& _diagnosticResult.PscanServInstalled)
				{
					// The completion line appears only when the refreshed result needs nothing
					// more.
					AddDiagnosticCompletionMessage(_diagnosticResult, true);
				}
				ClearRunningAction();
			}
		}

		private void RefreshDiagnosticResultAfterUpdate(bool succeeded, bool needRestart)
		{
			// Nothing runs after a failure or a pending restart, so the patched or original result
			// stays cached. Errors are only logged and do not change the update outcome shown.
			if (!succeeded || needRestart)
			{
				return;
			}

			try
			{
				SetDiagnosticResult(RunDiagnostic());
			}
			catch (Exception ex)
			{
				Logger.Error("更新後の診断結果更新に失敗しました。", ex);
			}
		}

		private TimestampServerSettings ShowTimestampSettingDialog(TimestampServerSettings currentSettings)
		{
			TimestampServerSettings updatedSettings = null;
			// Callers run on worker threads; Invoke shows the dialog on the UI thread and blocks
			// the caller until it closes. The method returns null unless the dialog ends with OK.
			this.Invoke(new MethodInvoker(() =>
			{
				using (var dialog = new TimestampSettingDialog(currentSettings))
				{
					if (dialog.ShowDialog(this) == DialogResult.OK)
					{
						updatedSettings = dialog.TSConfig;
					}
				}
			}));

			return updatedSettings;
		}

		/// <summary>Visual C++ 2015-2019 Runtime (x64) のインストールを実施します。</summary>
		/// <param name="succeeded">失敗ならば偽を返す</param>
		/// <param name="needRestart">再起動が必要な場合は真を返す</param>
		/// <returns>続行ならば真を返す</returns>
		private bool InstallVisualCRuntime(ref bool succeeded, ref bool needRestart)
		{
			// The installer is expected next to this assembly.
			string assemblyLocation = Assembly.GetExecutingAssembly().Location;
			string directory = Path.GetDirectoryName(assemblyLocation);
			string filePath = Path.Combine(directory, "VC_redist.x64.exe");
			try
			{
				// The runas verb with UseShellExecute requests elevation. If the process cannot
				// start, for example because elevation is declined, the exception is caught below
				// and the run fails.
				using (Process p = Process.Start(new ProcessStartInfo()
				{
					FileName = filePath,
					Arguments = "/install /quiet /norestart",
					Verb = "runas",
					UseShellExecute = true
				}))
				{
					// Blocks this worker thread until the installer exits; the UI stays responsive
					// because ExecuteUpdates runs through Task.Run.
					p.WaitForExit();

					// Only 0 and 1638 let the update continue; 3010 stops it with a restart
					// request, and any other code stops it as a failure.
					switch (p.ExitCode)
					{
						case 0: // インストール成功
							Logger.Info("Visual C++ 2015-2019 Runtime (x64)のインストールを実施しました。");
							break;
						case 3010: // インストール成功、要再起動
							Logger.Info("Visual C++ 2015-2019 Runtime (x64)のインストールを実施しました。(要再起動)");
							needRestart = true;
							return false;
						case 1638: // すでにインストールされている
							Logger.Info("Visual C++ 2015-2019 Runtime (x64)はインストール済みです。");
							break;
						default:
							Logger.Info("Visual C++ 2015-2019 Runtime (x64)のインストールに失敗しました。");
							succeeded = false;
							return false;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error("Visual C++ 2015-2019 Runtime (x64)のインストールに失敗しました。", ex);
				succeeded = false;
				return false;
			}

			return true;
		}

		/// <summary>処理の結果が失敗かどうかを判定します。</summary>
		/// <param name="result">結果コード</param>
		/// <returns>失敗していれば真を返す。</returns>
		private bool IsFailed(int result)
		{
			// A skip does not count as failure: I_ActionSkipped gives false, while E_Fatal gives
			// true.
			return result != App.ExitCode.OK
				&& result != App.ExitCode.I_ActionSkipped;
		}

		/// <summary>処理の結果を解析してログに記録します。</summary>
		/// <param name="description">処理の説明</param>
		/// <param name="result">結果コード</param>
		private void LoggingStepResult(string description, int result)
		{
			// Uses the same three-way split as IsFailed, logging at Error level only for failures.
			if (result == App.ExitCode.OK)
			{
				Logger.Info($"{description} ... 成功");
			}
			else if (result == App.ExitCode.I_ActionSkipped)
			{
				Logger.Info($"{description} ... スキップ");
			}
			else
			{
				Logger.Error($"{description} ... 失敗({result})");
			}
		}

		/// <summary>タイムスタンプサーバーへの接続情報設定を実行します。</summary>
		/// <returns>結果コード</returns>
		private int ConfigureTimestampServerConnection(ref ConnectionSettingsResult connectionSettingsResult)
		{
			// Reports its outcome through the ref enum instead of flags; multiple settings map
			// straight to Canceled.
			if (_diagnosticResult.UseMultipleTimestampSetting)
			{
				// config.xmlにタイムスタンプサーバー設定が複数存在する場合はスキップする。
				connectionSettingsResult = ConnectionSettingsResult.Canceled;
				return App.ExitCode.I_ActionSkipped;
			}

			// NotExecuted is set here and remains only if the configurator returns a failure code.
			connectionSettingsResult = ConnectionSettingsResult.NotExecuted;

			var currentSettings = TimestampServerSettings.LoadConfigForBasic(Path.Combine(Installation.InstallDir, Installation.ConfigXmlRelativePath));
			// Called on the worker thread; the dialog itself runs on the UI thread.
			var updatedSettings = ShowTimestampSettingDialog(currentSettings);

			// ダイアログのキャンセル
			if (updatedSettings == null)
			{
				connectionSettingsResult = ConnectionSettingsResult.Canceled;
				return App.ExitCode.I_ActionSkipped;
			}

			// Applies the same no-change rule as the standalone flow, reported here as Unchanged.
			if (currentSettings.IsSame(updatedSettings) && !currentSettings.IsBasicAuthFile)
			{
				// 値が同じであり、case記録のbasicAuth.fileが未設定であれば処理を更新する必要がない
				if (CommonUtil.DiffVersions(Installation.ProductVersion, "6.0.6") >= 0)
				{
					TimestampServerSettings.RemoveBasicAuthFile();
				}
				connectionSettingsResult = ConnectionSettingsResult.Unchanged;
				return App.ExitCode.OK;
			}

			var runner = new TimestampConfigurator();
			var result = runner.Run(updatedSettings);
			// OK maps to Updated and a skip maps to Canceled; other codes leave NotExecuted and
			// are returned for IsFailed to treat as failure.
			if (result == App.ExitCode.OK)
			{
				connectionSettingsResult = ConnectionSettingsResult.Updated;
			}
			else if (result == App.ExitCode.I_ActionSkipped)
			{
				connectionSettingsResult = ConnectionSettingsResult.Canceled;
			}

			return result;
		}
	}
}

namespace Garvelix.UI.ViewModel.Dialogs
{
  using Garvelix.Services.Api;
  using Garvelix.UI.Library;
  using Garvelix.UI.Library.Commands;
  using Garvelix.UI.ViewModel.State;
  using Garvelix.UI.ViewModel.View;
  using System;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Web;
  using System.Windows.Input;

  /// <summary>
  /// The concrete class of a render payment dialog data.
  /// </summary>
  public class RenderPaymentDialogData : BaseDialogData
  {
    private NotifyMember<string> m_Url;
    private NotifyMember<string> m_PlainTextParameter;
    private NotifyMember<string> m_SignatureParameter;
    private NotifyMember<bool> m_IsPurchaseComplete;
    private NotifyMember<bool> m_IsPurchaseCancelled;

    /// <summary>
    /// Occurs when a purchase is complete.
    /// </summary>
    public event EventHandler PurchaseComplete = delegate { };

    /// <summary>
    /// Occurs when the continue button is clicked.
    /// </summary>
    public event EventHandler Continue = delegate { };

    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Dialogs.RenderPaymentDialogData"/> class.
    /// </summary>
    public RenderPaymentDialogData(string requestUrl, string completeUrl)
    {
      RequestUrl = requestUrl;
      CompleteUrl = completeUrl;

      m_Url = new NotifyMember<string>(this, "Url");
      // Changing either parameter also notifies PostData, which is built from both.
      m_PlainTextParameter = new NotifyMember<string>(this, "PlainTextParameter", null, new string[] { "PostData" });
      m_SignatureParameter = new NotifyMember<string>(this, "SignatureParameter", null, new string[] { "PostData" });
      m_IsPurchaseComplete = new NotifyMember<bool>(this, "IsPurchaseComplete");
      m_IsPurchaseCancelled = new NotifyMember<bool>(this, "IsPurchaseCancelled");

      NavigatedCommand = new DelegateCommand<string[]>(Navigated);
      ContinueCommand = new DelegateCommand(OnContinueClicked);
    }

    /// <summary>
    /// Gets or sets the request URL.
    /// </summary>
    /// <value>
    /// The request URL.
    /// </value>
    public string RequestUrl
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the complete URL to indicate a purchase was successful.
    /// </summary>
    /// <value>
    /// The complete URL to indicate a purchase was successful.
    /// </value>
    public string CompleteUrl
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the URL.
    /// </summary>
    /// <value>
    /// The URL.
    /// </value>
    public string Url
    {
      get { return m_Url.Value; }
      set { m_Url.Value = value; }
    }

    /// <summary>
    /// Gets or sets the plain text parameter.
    /// </summary>
    /// <value>
    /// The plain text parameter.
    /// </value>
    public string PlainTextParameter
    {
      get { return m_PlainTextParameter.Value; }
      set { m_PlainTextParameter.Value = value; }
    }

    /// <summary>
    /// Gets or sets the signature parameter.
    /// </summary>
    /// <value>
    /// The signature parameter.
    /// </value>
    public string SignatureParameter
    {
      get { return m_SignatureParameter.Value; }
      set { m_SignatureParameter.Value = value; }
    }

    /// <summary>
    /// Gets the post data.
    /// </summary>
    /// <value>
    /// The post data.
    /// </value>
    public byte[] PostData
    {
      get
      {
        // ParseQueryString on an empty string yields a collection whose ToString URL-encodes the
        // pairs, for example "_PLAIN_TEXT=a%2bb&_SIGNATURE=c".
        var collection = System.Web.HttpUtility.ParseQueryString(String.Empty);
        collection["_PLAIN_TEXT"] = PlainTextParameter;
        collection["_SIGNATURE"] = SignatureParameter;
        // The form body is sent as UTF-8 bytes.
        byte[] data = Encoding.UTF8.GetBytes(collection.ToString());
        return data;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is purchase complete.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is purchase complete; otherwise, <c>false</c>.
    /// </value>
    public bool IsPurchaseComplete
    {
      get { return m_IsPurchaseComplete.Value; }
      set { m_IsPurchaseComplete.Value = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [is purchase cancelled].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [is purchase cancelled]; otherwise, <c>false</c>.
    /// </value>
    public bool IsPurchaseCancelled
    {
      get { return m_IsPurchaseCancelled.Value; }
      set { m_IsPurchaseCancelled.Value = value; }
    }

    /// <summary>
    /// Gets the navigated command.
    /// </summary>
    /// <value>
    /// The navigated command.
    /// </value>
    public ICommand NavigatedCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the continue command.
    /// </summary>
    /// <value>
    /// The continue command.
    /// </value>
    public ICommand ContinueCommand
    {
      get;
      private set;
    }

    private void Navigated(string[] data)
    {
      // The command expects exactly the URL and the page HTML; any other shape is ignored.
      if (data != null && data.Length == 2)
      {
        string url = data[0];
        string document = data[1];
        ParseHtmlDocument(url, document);
      }
    }

    private void OnContinueClicked()
    {
      // The dialog closes before Continue is raised, so handlers run with it already closed.
      CloseDialog();
      Continue(this, EventArgs.Empty);
    }

    private void ParseHtmlDocument(string url, string html)
    {
      if ((String.IsNullOrWhiteSpace(url) == false) && (String.IsNullOrWhiteSpace(html) == false))
      {
        // Only the completion page is parsed; the match ignores case and accepts CompleteUrl
        // anywhere inside the URL.
        if (url.ToUpper().Contains(CompleteUrl.ToUpper()))
        {
          Regex code = MakeResultExpression("_STATUS_CODE");
          Regex text = MakeResultExpression("_STATUS_DESCRIPTION");
          Regex plainText = MakeResultExpression("_PLAIN_TEXT");
          Regex signature = MakeResultExpression("_SIGNATURE");

          Match match0 = code.Match(html);
          Match match1 = text.Match(html);
          Match match2 = plainText.Match(html);
          Match match3 = signature.Match(html);

          // All four hidden fields must be present; if any is missing nothing changes and the
          // dialog keeps waiting.
          if (match0.Success && match1.Success && match2.Success && match3.Success)
          {
            string statusCode = match0.Groups["value"].Value;
            string statusText = match1.Groups["value"].Value;
            string plainTextParameter = match2.Groups["value"].Value;
            string signatureParameter = match3.Groups["value"].Value;

            // Status code "0" is the only one treated as success; any other code marks the
            // purchase cancelled.
            if (statusCode == "0")
            {
              ApiManager.SetRenderPaymentResponse(plainTextParameter, signatureParameter);
              // PurchaseComplete fires once the response is handed to the engine, before the
              // engine confirms the purchase.
              PurchaseComplete(this, EventArgs.Empty);

              // The engine's check decides the result, so a success status that the engine rejects
              // ends as cancelled.
              if (ApiManager.IsRenderPurchased())
              {
                IsPurchaseComplete = true;
              }
              else
              {
                IsPurchaseCancelled = true;
              }
            }
            else
            {
              IsPurchaseCancelled = true;
            }
          }
        }
      }
    }

    private Regex MakeResultExpression(string name)
    {
      // The markup must match exactly, with the attributes in this order, the same name in both
      // name and id, and a self-closing tag with a space; the lazy group takes the value up to the
      // first closing quote.
      string pattern = String.Format("\\<input type=\"hidden\" name=\"{0}\" id=\"{0}\" value=\"(?<value>.*?)\" />", name);
      // Singleline lets the value span lines, and IgnoreCase lets the tag and field names differ
      // in case.
      Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
      return regex;
    }

    /// <summary>
    /// Called when the UI mode changes.
    /// </summary>
    /// <param name="oldMode">The old mode.</param>
    /// <param name="newMode">The new mode.</param>
    /// <param name="mode">The mode.</param>
    protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
    {
      // The dialog stays open only in video mode.
      if (newMode != UIModes.Video)
      {
        CloseDialog();
      }
    }

    /// <summary>
    /// Creates the dialog.
    /// </summary>
    /// <returns></returns>
    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateRenderPaymentDialog(this);
    }

    /// <summary>
    /// Called when the dialog is created.
    /// </summary>
    protected override void OnDialogCreated()
    {
      base.OnDialogCreated();

      // Url is set only after the engine returns the signed request, so navigation starts with the
      // post parameters already filled in.
      ApiManager.GetRenderPaymentRequest
      (
        (plainText, signature) =>
        {
          PlainTextParameter = plainText;
          SignatureParameter = signature;
          Url = RequestUrl;
        }
      );
    }

    /// <summary>
    /// Called when the dialog is closed.
    /// </summary>
    protected override void OnDialogClosed()
    {
      base.OnDialogClosed();
    }
  }
}

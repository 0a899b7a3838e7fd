using System;
using System.Windows.Forms;
using System.Diagnostics;
using ME.Settings;

namespace ME.Ut
{
  #region class Message - trida, ktera reprezentuje uzitecne funkce pro zobrazeni informacniho a chybovych hlaseni uzivateli
  /// <summary>
  /// Trida, ktera reprezentuje uzitecne funkce pro zobrazeni informacniho a chybovych hlaseni uzivateli
  /// </summary>
  public class Message
  {
    #region constructor
    // ===================================================================
    /// <summary>
    /// Defaultni konstruktor je oznacen za privatni - nelze vytvaret instance teto tridy
    /// </summary>
    // ===================================================================
    private Message()
    {}
    #endregion constructor

    #region Metody
    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - OK/Cancel
    /// </summary>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>true = OK, false = Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static bool Question( string strQuestion )
    {
      // Only OK returns true; Cancel or closing the box returns false. Cancel is the default
      // button, so pressing Enter alone does not confirm.
      return DialogResult.OK == QuestionOkCancel( "Dotaz", strQuestion );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question with Warning icon - Yes/No
    /// </summary>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>true = Yes, false = No</returns>
    // ===================================================================    
    // ===================================================================    
    public static bool QuestionWarn(string strQuestion)
    {
      // Shows Yes and No only, since the answer is a bool. No is the default button. Nothing is
      // logged here, unlike the Warning methods.
      return DialogResult.Yes == MessageBox.Show(strQuestion, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
	}
	
    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - Yes/No
    /// </summary>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>true = Yes, false = No</returns>
    // ===================================================================    
    // ===================================================================    
    public static bool QuestionYN( string strQuestion )
    {
      // No is the default button, so pressing Enter answers false.
      return DialogResult.Yes == QuestionYesNo( "Dotaz", strQuestion );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - Yes/No/Cancel
    /// </summary>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>Yes/No/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult QuestionYNC( string strQuestion )
    {
      // No is the default button, and closing the box returns Cancel.
      return MessageBox.Show( strQuestion, "Dotaz", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - Yes/No/Cancel
    /// </summary>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>Yes/No/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult QuestionYNC(string strQuestion, MessageBoxIcon icon)
    {
      // The title is always "Dotaz", and nothing is logged.
      return MessageBox.Show(strQuestion, "Dotaz", MessageBoxButtons.YesNoCancel, icon, MessageBoxDefaultButton.Button2);
    }


    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - OK/Cancel s titulkem
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>OK/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult QuestionOkCancel( string strTitle, string strQuestion )
    {
      // Button2 is Cancel here, so pressing Enter cancels.
      return MessageBox.Show( strQuestion, strTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - Yes/No/Cancel s titulkem
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>Yes/No/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult QuestionYNC( string strTitle, string strQuestion )
    {
      return MessageBox.Show( strQuestion, strTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage question - Yes/No s titulkem
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strQuestion">Otazka</param>
    /// <returns>Yes/No</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult QuestionYesNo( string strTitle, string strQuestion )
    {
      // The question methods default to No; only WarningYNC defaults to Cancel.
      return MessageBox.Show( strQuestion, strTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
	}


    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage s varovanim a moznosti An/Ne/Cancel s titulkem
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strWarning">Varovani</param>
    /// <returns>Yes/No/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult WarningYNC( string strTitle, string strWarning )
    {
      // The text goes to Manager.WriteToLog before the box is shown; the title and the chosen
      // answer are not logged. Cancel, the third button, is the default.
      Manager.WriteToLog("WarningYNC(): " + strWarning);
      return MessageBox.Show( strWarning, strTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3 );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage s varovanim a moznosti OK
    /// </summary>
    /// <param name="strWarning">Varovani</param>
    // ===================================================================    
    // ===================================================================    
    public static void WarningOK( string strWarning )
    {
      // Delegates to the titled overload, so the warning is logged only once.
      WarningOK("Varování", strWarning);
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage s varovanim a moznosti OK s titulkem
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strWarning">Varovani</param>
    // ===================================================================    
    // ===================================================================    
    public static void WarningOK( string strTitle, string strWarning )
    {
      // Logged before the box is shown, so the text is recorded even if the user never closes the
      // box.
      Manager.WriteToLog("WarningOK(): " + strWarning);
      MessageBox.Show( strWarning, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
	}


    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage varovani o vstupu uzivatele - An/Ne/Cancel s titulkem.
    /// </summary>
    /// <param name="strWarning">Varovani o vstupu uzivatele</param>
    /// <returns>Yes/No/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult WarningYNC( string strWarning )
    {
      // Delegates with the title "Varování"; logging happens in the called overload.
      return WarningYNC( "Varování", strWarning );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage informacniho hlaseni s vlastnim titulkem.
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strMessage">Informacni hlaseni</param>
    // ===================================================================    
    // ===================================================================    
    public static void Info( string strTitle, string strMessage )
    {
      // Of the Info methods, only InfoOKCancel returns the user's answer.
      Manager.WriteToLog("Info(): "+strMessage);
      MessageBox.Show( strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage informacniho hlaseni s titulkem.
    /// </summary>
    /// <param name="strMessage">Informacni hlaseni</param>
    // ===================================================================    
    // ===================================================================    
    public static void Info( string strMessage )
    {
      Manager.WriteToLog("Info(): "+strMessage);
      MessageBox.Show( strMessage, "Oznámení", MessageBoxButtons.OK, MessageBoxIcon.Information );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage informacniho hlaseni s titulkem.
    /// </summary>
    /// <param name="strMessage">Informacni hlaseni</param>
    /// <returns>OK/Cancel</returns>
    // ===================================================================    
    // ===================================================================    
    public static DialogResult InfoOKCancel( string strMessage )
    {
      // Logged with the same "Info(): " prefix as Info, so the log does not tell the two apart. OK
      // is the default button.
      Manager.WriteToLog("Info(): "+strMessage);
      return MessageBox.Show( strMessage, "Oznámení", MessageBoxButtons.OKCancel, MessageBoxIcon.Information );
	}
	
    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage chy bovy s vlastnim titulkem
    /// </summary>
    /// <param name="strTitle">Titulek</param>
    /// <param name="strMessage">Zprava</param>
    // ===================================================================    
    // ===================================================================    
    public static void Error( string strTitle, string strMessage )
    {
      Manager.WriteToLog("Error(): "+strMessage);
      MessageBox.Show( strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage chy bovy s vlastnim titulkem
    /// </summary>
    /// <param name="ex">Exception</param>
    /// <param name="strTitle">Titulek</param>
    // ===================================================================    
    // ===================================================================    
    public static void Error( Exception ex, string strTitle )
    {
      string strMessage;
      // ExceptionMessage and ExceptionUserBreak show only their message. Any other exception gets
      // its stack trace after a blank line. A null StackTrace concatenates as an empty string.
      if ((ex is ExceptionMessage) || (ex is ExceptionUserBreak))
        strMessage = ex.Message;
      else
        strMessage = ex.Message + "\n\n" + ex.StackTrace;

      // Error(title, message) passes the text to Manager.WriteToLog, so the stack trace is logged
      // as well.
      Error( strTitle, strMessage );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage chy bovy s titulkem "Chyba"
    /// </summary>
    /// <param name="ex">Exception</param>
    // ===================================================================    
    // ===================================================================    
    public static void Error( Exception ex )
    {
      // Uses the title "Chyba"; logging happens in Error(title, message).
      Error( ex, "Chyba" );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage chy bovy s titulkem "Chyba"
    /// </summary>
    /// <param name="strErrorMessage">Chybova zprava</param>
    // ===================================================================    
    // ===================================================================    
    public static void Error( string strErrorMessage )
    {
      // Uses the same prefix as Error(title, message), so the log shows no difference between the
      // two.
      Manager.WriteToLog("Error(): "+strErrorMessage);
      MessageBox.Show( strErrorMessage, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage chy bovy s vlastnim titulkem
    /// </summary>
    /// <param name="ex">Exception</param>
    /// <param name="strTitle">Titulek</param>
    // ===================================================================    
    // ===================================================================    
    public static void ErrorLow( Exception ex, string strTitle )
    {
      // Behaves exactly as Error(ex, strTitle): same dialog and same log line.
      Error( ex, strTitle );
	}

    // ===================================================================    
    // ===================================================================    
    /// <summary>
    /// Mesage chy bovy s titulkem "Chyba"
    /// </summary>
    /// <param name="ex">Exception</param>
    // ===================================================================    
    // ===================================================================    
    public static void ErrorLow( Exception ex )
    {
      ErrorLow( ex, "Chyba" );
	}

    #endregion Metody
  }
  #endregion class Message
}

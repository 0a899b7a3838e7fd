#define DEBUG

using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Text;

using ME;
using ME.Html;
using ME.Ut;

namespace ME.Http
{
    /// <summary>
    /// Zapouzdření dat formuláře pro odeslání
    /// </summary>
    public class PostData
    {
        /// <summary>
        /// Prochází všechny formulářové elementy. To znamená input type within TEXT, PASSWORD, SUBMIT, RESET, CHECKBOX, RADIO, TEXTAREA, SELECT
        /// </summary>
        public string this[string strName]
        {
            get
            {
                return GetValue(strName);
            }
            set
            {
                SetValue(strName, value);
            }
        }

        /// <summary>
        /// Akce formuláře
        /// </summary>
        public string Action
        {
            get { return strAction; }
            set { strAction = value; }
        }

        /// <summary>
        /// Když je nahozeno, je nutné nastavit hodnoty, které jsou na formuláři.
        /// Naopak při vypnutém StrictMode nastavení daného (chybějícího) parametru nevyvolá exceptionu
        /// </summary>
        public bool StrictMode
        {
            get { return bStrictMode; }
            set { bStrictMode = value; }
        }

        /// <summary>
        /// Absolutní akce formuláře
        /// </summary>
        public string ActionURL
        {
            get
            {
                return ME.Ut.File.MakeWebAbsolutePath(strBaseDir, strAction);
            }
        }

        public Method Method
        {
            get { return eMethod; }
            set { eMethod = value; }
        }

        /// <summary>
        /// Nastavuje postovací formát
        /// </summary>
        public Enctype Enctype
        {
            get { return eEnctype; }
            set { eEnctype = value; }
        }

        public string Accept
        {
            get { return strAccept; }
            set { strAccept = value; }
        }

        public string Boundary
        {
            get { return strBoundary; }
        }

        /// <summary>
        /// Může se stát, že hodnota daného elementu neexistuje. V takovém případě je vhodné odchytávat jinou Exception.
        /// Touto metodou se definuje, jak bude chybějící element pojmenován.
        /// </summary>
        public string NotFoundValueMessage
        {
            get { return strNotFoundValueMessage; }
            set { strNotFoundValueMessage = value; }
        }
        #region Private promenne

        private Session session = null;
        private ME.Html.Doc doc = null;

        /// <summary>
        /// Pracovní adresář, kde se aplikuje relativní url
        /// </summary>
        private string strBaseDir = null;

        /// <summary>
        /// Akce formuláře
        /// </summary>
        private string strAction = null;

        /// <summary>
        /// Metoda pro odeslání hodnot
        /// </summary>
        private Method eMethod = Method.GET;

        /// <summary>
        /// Nastavuje postovací format
        /// </summary>
        private Enctype eEnctype = Enctype.application_x_www_form_urlencoded;

        /// <summary>
        /// Atribut akceptuje nastavení, které typy MIME file input může používat.
        /// </summary>
        private string strAccept = null;

        /// <summary>
        /// Jméno formuláře
        /// </summary>
        private string strName = null;

        /// <summary>
        /// Atribut obsahuje text sady znaků (CES), jak posílá formulář na server.
        /// </summary>
        private string strAcceptCharset = null;

        /// <summary>
        /// Identifikace začátku multipart formu
        /// </summary>
        private string strBoundary = "Boundary--25582325493365187563";

        /// <summary>
        /// Když je nahozeno, je nutné nastavit hodnoty, které jsou na formuláři.
        /// Naopak když je vypnuto, chybějící hodnota se přidá bez vyvolání exceptiony.
        /// </summary>
        private bool bStrictMode = true;

        /// <summary>
        /// (nepovinné) Může mít chybějící hodnota svoje jméno formuláře.
        /// To se předá do exceptionu
        /// </summary>
        private string strNotFoundValueMessage = null;

        /// <summary>
        /// Uchovává hodnoty
        /// </summary>
        private ArrayList arrNameValues = new ArrayList();
        #endregion

        /// <summary>
        /// Konstruktor tohoto objektu
        /// </summary>
        public PostData(Session session)
        {
            this.session = session;
        }

        /// <summary>
        /// Konstruktor tohoto objektu
        /// </summary>
        public PostData(ME.Html.Element elemForm)
        {
            strBaseDir = elemForm.Document.BaseDir;
            InitializeByForm(elemForm);
        }

        /// <summary>
        /// Načte URL a najde formulář
        /// </summary>
        public void LoadURL(string strURLBase)
        {
            LoadURL(strURLBase, -1);
        }

        /// <summary>
        /// Načte URL a najde formulář
        /// </summary>
        public void LoadURL(string strURL, int nFormNo)
        {
            if (session != null)
                doc = session.GetResponseDoc(strURL);
            else
                doc = Loader.LoadHTMLDoc(strURL);

            if (doc == null)
                throw new ExceptionMessage("Nezdařilo se načíst URL: " + strURL);

            LoadDoc(doc, nFormNo);
        }

        /// <summary>
        /// Načte a najde formulář. Jako parametr předá HTML
        /// </summary>
        public void LoadDoc(ME.Html.Doc doc)
        {
            LoadDoc(doc, -1);
        }

        /// <summary>
        /// Načte a najde formulář. Jako parametr předá HTML
        /// </summary>
        public void LoadDoc(ME.Html.Doc doc, int nFormNo)
        {
            this.doc = doc;
            ME.Html.Element[] arr = doc.GetAllElementsOfType("form");
            if (arr.Length == 0)
                throw new ExceptionMessage("HTML dokument neobsahuje ani jeden <form>: " + doc.URL);

            ME.Html.Element elemForm;

            // nFormNo is 1-based: 1 picks the first form. Zero or negative means "the only form",
            // so the load fails rather than guessing when the page has several forms.
            if (nFormNo > 0)
            {
                // A number above the form count is not checked here and ends in the array index
                // exception.
                elemForm = arr[nFormNo - 1];
            }
            else
            {
                if (arr.Length > 1)
                    throw new ExceptionMessage("HTML dokument obsahuje více elementů <form>, nutno určit, který použít: " + doc.URL);

                elemForm = arr[0];
            }

            // Relative actions are resolved against the directory of the loaded page, not against
            // the page URL itself.
            strBaseDir = ME.Ut.File.GetDirectoryName(doc.URL);
            InitializeByForm(elemForm);
        }

        /// <summary>
        /// Naplní formulář podle elementu
        /// </summary>
        public void InitializeByForm(ME.Html.Element elemForm)
        {
            // A doc already set by LoadURL or LoadDoc is kept; only a bare element falls back to
            // its own document.
            if (doc == null)
                doc = elemForm.Document;

            if (elemForm.TagName != "form")
                throw new ArgumentException("Element není form: " + elemForm.TagName);

            LoadFormAttributes(elemForm);
            LoadControls(elemForm);
        }

        /// <summary>
        /// Získá hodnotu daného elementu (pokud není zadaný správný element, nastartuje exception).
        /// Prohledává všechny formulářové elementy (input type within TEXT, PASSWORD, SUBMIT, RESET, CHECKBOX, 
        /// RADIO, TEXTAREA, SELECT)
        /// </summary>
        public string GetValue(string strName)
        {
            PostNameValue pnv = GetPNV(strName);
            if (pnv == null)
            {
                if (strNotFoundValueMessage != null)
                    throw new ExceptionMessage(strNotFoundValueMessage);

                throw new ExceptionMessage("Kontrola daného jména na formuláři neexistuje: " + strName);
            }

            return pnv.Value;
        }

        /// <summary>
        /// Najde daný element, případně ho přidá (pokud není nahozen StrictMode).
        /// </summary>
        public PostNameValue GetOrSavePNV(string strName, string strValue)
        {
            PostNameValue pnv = GetPNV(strName);

            if (pnv == null)
            {
                // In StrictMode a name absent from the loaded form is an error; otherwise a new
                // entry is appended at the end of the post order.
                if (StrictMode)
                {
                    if (strNotFoundValueMessage != null)
                        throw new ExceptionMessage(strNotFoundValueMessage);

                    throw new ExceptionMessage("Kontrola daného jména na formuláři neexistuje: " + strName);
                }
                else
                {
                    pnv = new PostNameValue(strName, strValue);
                    pnv.Value = strValue;
                    arrNameValues.Add(pnv);
                }
            }
            return pnv;
        }

        /// <summary>
        /// Nastaví daný element typu file. Pokud element není type=file, je vyvolána exception
        /// </summary>
        public void SetFileValue(string strName, string strValue, string strServerPath, byte[] arrData)
        {
            PostNameValue pnv = GetOrSavePNV(strName, strValue);

            // The check runs after GetOrSavePNV, so with StrictMode off a new name whose element
            // type is not "file" is added first and then still rejected.
            if (Text.ToLower(pnv.Type) != "file")
                throw new ExceptionMessage("Kontrola " + strName + " není typu \"file\"");

            // uložení hodnoty daného elementu
            pnv.ServerPath = strServerPath;
            pnv.FileData = arrData;
        }

        /// <summary>
        /// Uloží a aktualizuje hodnotu daného elementu. Prohledává všechny formulářové elementy (input type within TEXT, PASSWORD, SUBMIT, RESET, CHECKBOX, RADIO, TEXTAREA, SELECT)
        /// </summary>
        public void SetValue(string strName, string strValue)
        {
            PostNameValue pnv = GetOrSavePNV(strName, strValue);

            // Radio změní hodnotu pouze u sebe a že vypne svoje sourozence
            switch (Text.ToLower(pnv.Type))
            {
                case "radio":
                    foreach (PostNameValue pnvScan in arrNameValues)
                        if (pnvScan.Name == strName)
                            pnvScan.Disabled = !(pnvScan.Value == strValue);
                    break;

                // Checkbox se nastavením hodnoty zaškrtne
                case "checkbox":
                    pnv.Disabled = false;
                    pnv.Value = strValue;
                    break;

                default:
                    pnv.Value = strValue;
                    break;
            }
        }

        /// <summary>
        /// Najde select dle jména atributu name
        /// </summary>
        public SelectElement FindSelectByName(string strName)
        {
            return FindElementByName(strName) as SelectElement;
        }

        /// <summary>
        /// Najde element dle jména atributu name
        /// </summary>
        public ME.Html.Element FindElementByName(string strName)
        {
            PostNameValue pnv = GetPNV(strName);
            if (pnv != null)
                return pnv.Element;

            return null;
        }

        /// <summary>
        /// Získá postovací data ze  svých hodnot podle k Content-Type => Enctype
        /// </summary>
        public byte[] GetPostData()
        {
            switch (this.Enctype)
            {
                case Enctype.application_x_www_form_urlencoded:
                    return GetPostDataUrlEncoded();

                case Enctype.multipart_form_data:
                    return GetPostDataMultipartForm();

                default:
                    throw new ArgumentException("GetPostData(): Neznámá hodnota Enctype");
            }
        }

        /// <summary>
        /// Získá content-type na základě extenzí
        /// </summary>
        public static string GetContentType(string strFilePath)
        {
            string strExt = Path.GetExtension(strFilePath);
            return ME.Mime.Convert.ExtToMIME(strExt);
        }

        /// <summary>
        /// Debuguje všechny hodnoty
        /// </summary>
        public void DebugValues()
        {
            foreach (PostNameValue pnv in arrNameValues)
            {
                Debug.WriteLine(pnv.Name + "\t" + pnv.Value);
            }
        }

        /// <summary>
        /// Debuguje všechny hodnoty, které se odešlou
        /// </summary>
        public void DebugPostableValues()
        {
            Debug.WriteLine("\n***Post values - start ***\n");
            foreach (PostNameValue pnv in arrNameValues)
            {
                if (pnv.CanBePosted)
                    Debug.WriteLine(pnv.Name + "\t" + pnv.Value);
            }
            Debug.WriteLine("\n***Post values - end ***\n");
        }

        /// <summary>
        /// Stiskne první tlačítko, které najde
        /// </summary>
        public void PressButton()
        {
            PressButton(null);
        }

        /// <summary>
        /// Stiskne tlacitko podle jeho hodnoty
        /// </summary>
        public void PressButton(string strButtonText)
        {
            PostNameValue pnv = FindButtonByValue(strButtonText);
            if (pnv == null)
            {
                if (strNotFoundValueMessage != null)
                    throw new ExceptionMessage(strNotFoundValueMessage);

                throw new ExceptionMessage("Tlačítko daného jména na formuláři neexistuje: " + strButtonText);
            }

            PressButtonInternal(pnv);
        }

        /// <summary>
        /// Zmáčkne obrázkové tlačítko, ale pouze první (tím že neexistuje funkce parametru (text tlačítka))
        /// </summary>
        public void PressButtonIMG()
        {
            // Najde všechny obrázková tlačítka
            PostNameValue[] arr = FindButtonsByType("image");

            if (arr.Length == 0)
                throw new ExceptionMessage("Nenalezen žádný INPUT TYPE=IMAGE");

            if (arr.Length > 1)
                throw new ExceptionMessage("Nalezeno několik INPUT TYPE=IMAGE");

            PressButtonInternal(arr[0]);
        }

        /// <summary>
        /// Zmáčkne tlačítko
        /// </summary>
        private void PressButtonInternal(PostNameValue pnvPressed)
        {
            Debug.Assert(pnvPressed != null);

            // Only "submit" inputs take part, so image and other button types keep their state.
            // Buttons are matched by value, so two submits with the same caption are both enabled.
            foreach (PostNameValue pnv in arrNameValues)
            {
                // Odnastaví všechny typy tlačítek, kromě aktuálního
                if (Text.ToLower(pnv.Type) != "submit")
                    continue;

                if (pnv.Value == pnvPressed.Value)
                    pnv.Disabled = false;
                else
                    pnv.Disabled = true;
            }
        }

        public PostNameValue FindButtonByValue(string strValue)
        {
            foreach (PostNameValue pnv in arrNameValues)
            {
                if (Text.ToLower(pnv.Type) != "submit")
                    continue;

                if (strValue == null || pnv.Value == strValue)
                {
                    return pnv;
                }
            }
            return null;
        }

        /// <summary>
        /// Najde a vrátí všechny buttony
        /// </summary>
        public PostNameValue[] FindButtonsByType(string strType)
        {
            ArrayList arrRet = new ArrayList();

            // The type is compared lower-cased on both sides, so "IMAGE" and "image" match alike.
            strType = strType.ToLower();

            foreach (PostNameValue pnv in arrNameValues)
            {
                if (Text.ToLower(pnv.Type) != strType)
                    continue;

                arrRet.Add(pnv);
            }

            return arrRet.ToArray(typeof(PostNameValue)) as PostNameValue[];
        }

        #region Private metody

        /// <summary>
        /// Najde uloženou hodnotu formulářového elementu podle jména
        /// </summary>
        private PostNameValue GetPNV(string strName)
        {
            // The first entry with the name wins. For radio groups and repeated names this is the
            // first element in document order.
            foreach (PostNameValue pnv in arrNameValues)
            {
                if (pnv.Name == strName)
                    return pnv;
            }
            return null;
        }

        /// <summary>
        /// Získá postovací data ve formátu: application/x-www-form-urlencoded
        /// </summary>
        public byte[] GetPostDataUrlEncoded()
        {
            string strVals = GetPostStringURLEncoded();
            // ASCII is enough here because URL encoding already escaped everything else.
            return Encoding.ASCII.GetBytes(strVals);
        }

        /// <summary>
        /// Získá postovací string ve formátu: application/x-www-form-urlencoded
        /// </summary>
        public string GetPostStringURLEncoded()
        {
            UrlBuilder urlBuilder = new UrlBuilder(null);
            // Non-ASCII values are escaped in the page's own code page. This uses doc, so a
            // PostData created with only a Session and never loaded cannot build this string.
            urlBuilder.CodePage = doc.UsedCodePage;

            foreach (PostNameValue pnv in arrNameValues)
            {
                if (pnv.CanBePosted)
                    urlBuilder.AddParam(pnv.Name, pnv.Value);
            }

            return urlBuilder.URLParams;
        }

        /// <summary>
        /// POSTuje pomocí multipart/form-data. Typ Input file na to vyžaduje
        /// </summary>
        private byte[] GetPostDataMultipartForm()
        {
            ArrayList arr = new ArrayList();
            string strBnd = "--" + strBoundary + "\r\n";
            string strBndEnd = "--" + strBoundary + "--\r\n";
            foreach (PostNameValue pnv in arrNameValues)
            {
                if (!pnv.CanBePosted)
                    continue;

                if (pnv.TagName == "input" && Text.EqualNoCase(pnv.Type, "file"))
                {
                    string strFileName;
                    byte[] arrFilePacket;

                    // soubor
                    if (Text.IsNotEmpty(pnv.ServerPath))
                        strFileName = Path.GetFileName(pnv.ServerPath);
                    else
                        strFileName = Path.GetFileName(pnv.Value);

                    if (pnv.FileData != null)
                        arrFilePacket = pnv.FileData;
                    else if (Text.IsNotEmpty(pnv.Value))
                        arrFilePacket = ME.Ut.File.ReadWholeFileToMemory(pnv.Value);
                    else
                        arrFilePacket = new byte[0];

                    arr.Add(strBnd);
                    arr.Add("Content-Disposition: form-data; name=\"" + pnv.Name + "\"; filename=\"" + strFileName + "\"\r\n");
                    arr.Add("Content-Type: " + GetContentType(strFileName) + "\r\n");
                    arr.Add("\r\n");
                    // The raw file bytes are kept as a byte array, and only the string parts are
                    // converted in the loop below.
                    arr.Add(arrFilePacket);
                    arr.Add("\r\n");
                }
                else
                {
                    arr.Add(strBnd);
                    arr.Add("Content-Disposition: form-data; name=\"" + pnv.Name + "\"\r\n");
                    arr.Add("\r\n");
                    arr.Add(pnv.Value + "\r\n");
                }
            }
            // The closing delimiter has two trailing dashes. Without it a server sees an
            // unterminated body.
            arr.Add(strBndEnd);

            for (int i = 0; i < arr.Count; i++)
            {
                if (arr[i] is string)
                    arr[i] = Encoding.GetEncoding(doc.UsedCodePage).GetBytes(arr[i] as string);
            }
            byte[] arrAll = Text.ArrayToBin(arr);

            return arrAll;
        }

        /// <summary>
        /// Načte atributy formuláře
        /// </summary>
        private void LoadFormAttributes(ME.Html.Element elemForm)
        {
            #region method

            strAction = elemForm["action"];
            if (strAction == null)
                throw new ExceptionMessage("Form nemá definovanou 'action': " + elemForm.OuterHTML);

            // Unlike in browsers, a missing method is an error here, not an implicit GET.
            string strMethod = elemForm["method"];
            if (strMethod == null)
                throw new ExceptionMessage("Form nemá definovanou 'method': " + elemForm.OuterHTML);

            switch (strMethod.ToLower())
            {
                case "get":
                    eMethod = Method.GET;
                    break;

                case "post":
                    eMethod = Method.POST;
                    break;

                default:
                    throw new ExceptionMessage("Form nemá správně definovanou 'method': " + elemForm.OuterHTML);
            }
            #endregion
            #region enctype

            // A missing enctype counts as urlencoded, the HTML default. Any value other than the
            // two known types aborts the load.
            switch (Text.ToLower(elemForm["enctype"]))
            {
                case null:
                case "application/x-www-form-urlencoded":
                    eEnctype = Enctype.application_x_www_form_urlencoded;        // default
                    break;

                case "multipart/form-data":
                    eEnctype = Enctype.multipart_form_data;
                    break;

                default:
                    throw new ExceptionMessage("Neznámá hodnota enctype ve formu: " + elemForm.OuterHTML);
            }
            #endregion

            strAccept = elemForm["accept"];
            strAcceptCharset = elemForm["accept-charset"];
            strName = elemForm["name"];
        }

        /// <summary>
        /// Načte ovládací prvky formuláře
        /// </summary>
        private void LoadControls(ME.Html.Element elemForm)
        {
            // Reloading replaces all earlier values, including those added with StrictMode off.
            arrNameValues.Clear();

            ME.Html.Element[] arr = elemForm.AllElements;
            foreach (ME.Html.Element elem in arr)
            {
                string strValue = null;
                bool bLoad = true;

                bool bDisabled = false;

                switch (elem.TagName)
                {
                    case "input":
                        strValue = elem["value"];

                        switch (Text.ToLower(elem["type"]))
                        {
                            case "checkbox":
                            case "radio":
                                // Unchecked checkboxes and radios are kept but disabled, so they
                                // can be checked later with SetValue.
                                bDisabled = !elem.HasAttribute("checked");
                                break;

                            // Soubor k odeslání volí jen volající (SetFileValue, SetValue), ne stránka
                            case "file":
                                strValue = null;
                                break;
                        }
                        break;

                    case "textarea":
                        strValue = elem.InnerText;
                        break;

                    case "button":
                    case "isindex":
                    case "label":
                        strValue = elem["value"];
                        break;

                    case "select":
                        SelectElement select = elem as SelectElement;
                        strValue = select.SelectedValue;
                        break;

                    // Only input, textarea, button, isindex, label and select are recorded.
                    // Elements with other tags never become name/value entries.
                    default:
                        bLoad = false;
                        break;
                }

                if (bLoad)
                {
                    PostNameValue pnv = new PostNameValue(elem);
                    pnv.Value = strValue;

                    if (bDisabled)
                        pnv.Disabled = true;

                    arrNameValues.Add(pnv);
                }
            }
        }

        #endregion
    }
}

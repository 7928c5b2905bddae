/*
 * Runs one card sale on a payment terminal and closes itself shortly after the outcome is known.
 * On load the form reads the amount and terminal id through wdt1, builds a PosBridge over the
 * native PBWrapper calls, synchronizes, subscribes to the progress and end events, and starts the
 * sale. PosBridge turns native callbacks into typed events. The form moves them onto the UI thread
 * by writing label1.Text, and label1_TextChanged logs the text, tells progress from outcome by the
 * "PRZETWARZAM:" prefix, colours the window, hands a result to wdt1 and starts the one-second
 * close timer. IniFile wraps the Windows profile-string functions, and PosBridgeException maps
 * native result codes to messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RenvaTec
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created in Form1_Load and held for the form's lifetime, which keeps the callback
        /// delegates it registered with the native library reachable while the sale runs.
        /// </summary>
        PosBridge pb1 = null;
        /// <summary>
        /// Supplies the transaction parameters and receives log lines and result files;
        /// label1_TextChanged calls it unconditionally.
        /// </summary>
        Wczytywanie_Danych_Transakcji wdt1 = null;
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// params1[0] holds the amount text and params1[1] the terminal id. Any failure is caught
        /// and written to label1: a short array, a non-numeric amount, or a non-zero native result
        /// surfacing as PosBridgeException. That path goes through label1_TextChanged, so the form
        /// still turns red, records the error and closes.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            try
            {
                wdt1 = new Wczytywanie_Danych_Transakcji();
                string[] params1 = wdt1.Wydaj_Dane_z_pliku();
                pb1 = new PosBridge(storage_path: "C:\\TaltavioPinPad\\",
                    connection_params: "interface=ETH comm_port=5010 broadcast_port=5000",
                    tid: params1[1], transmission_timeout: 20, loging_to_file: true, report_data_cleaning_depth: 7);
                // Runs before the handlers are attached and before the sale; a non-zero result
                // throws, so no sale is attempted.
                pb1.Synchronize();

                // The amount is reduced to a whole number of minor units. "12,50PLN" loses "PLN",
                // then the comma, leaving "1250", which int.Parse turns into 1250. A leftover dot
                // or letter makes int.Parse throw into the catch below.
                string kwota_api1 = params1[0].Replace("PLN", "");
                kwota_api1 = kwota_api1.Replace(",", "");
                // Both handlers are attached before PayAppSell because PosBridge drops a
                // transaction end that arrives while PayAppTrxEnd has no subscriber.
                pb1.ProccessInfo += new PosBridge.FnAppsProcessInfo(pb1_ProccessInfo);
                pb1.PayAppTrxEnd += new PosBridge.FnPayAppTrxEnd(pb1_PayAppTrxEnd);
                // Cashback 0, an empty title, DEAFULT flags and operator code 9999. The outcome
                // arrives later through pb1_PayAppTrxEnd; this call throws only for a non-zero
                // native result.
                pb1.PayAppSell(int.Parse(kwota_api1), 0, "", PosBridge.APPTRX_FLAGS.DEAFULT, 9999);
            }
            catch (Exception ex)
            {
                // This text lacks the progress prefix, so label1_TextChanged treats it as an
                // outcome, takes the default branch and closes the form a second later.
                label1.Text = "Nastąpił problem z inicjalizacją transakcji:" + ex.ToString();
            }
        }

        /// <summary>
        /// Raised from PosBridge's native callback, so the UI is touched only through
        /// label1.Invoke. The enum name, such as "OK" or "TIMEOUT", becomes label1's text and is
        /// matched by the switch in label1_TextChanged; trx_details is not used here.
        /// </summary>
        private void pb1_PayAppTrxEnd(PosBridge.TRX_STATUS trx_status, PosBridge.PAYAPP_TRXEND? trx_details)
        {
            try
            {
                label1.Invoke(new Action(() => label1.Text = trx_status.ToString()));
            }
            catch (Exception ex)
            {
                label1.Invoke(new Action(() => label1.Text = ex.ToString()));
            }
        }

        /// <summary>
        /// Progress text is tagged with the "PRZETWARZAM:" prefix so label1_TextChanged shows it
        /// without treating it as a final outcome. A null description makes ToString throw, and the
        /// catch still writes the exception text under the same prefix.
        /// </summary>
        private void pb1_ProccessInfo(PosBridge.POS_APPS application, int phase_id, string phase_description)
        {
            try
            {
                label1.Invoke(new Action(() => label1.Text = "PRZETWARZAM:" + phase_description.ToString()));
            }
            catch (Exception ex)
            {
                label1.Invoke(new Action(() => label1.Text = "PRZETWARZAM:" + ex.ToString()));
            }
          
        }


        /// <summary>
        /// Text set by the load step and by both PosBridge handlers arrives here on the UI thread.
        /// The text is logged first. Prefixed text only updates status and returns early, leaving
        /// the timer stopped. Anything else is an outcome: it sets the caption and colour, passes a
        /// kind and a description to wdt1.Create_File, then starts timer1.
        /// </summary>
        private void label1_TextChanged(object sender, EventArgs e)
        {
            wdt1.Log_File(label1.Text);
            // Contains on the upper-cased text finds the prefix anywhere in the message. The
            // Replace below is case-sensitive and strips only the exact upper-case prefix.
            if (label1.Text.Trim().ToUpper().Contains("PRZETWARZAM:"))
            {
                status.Text = label1.Text.Replace("PRZETWARZAM:", "");
                return;
            }
            // Cases compare against the trimmed upper-case text, which for transaction ends is a
            // TRX_STATUS name. Only "OK" is passed to Create_File with "aut"; every other case,
            // the default included, uses "blad".
            switch (label1.Text.Trim().ToUpper())
            {
                case "OK":
                    status.Text = "Akceptacja";
                    this.Text = "Akceptacja";
                    this.BackColor = Color.Green;
                    wdt1.Create_File("aut", status.Text);    
                    break;
                case "ERROR":
                    status.Text = "Błąd";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", "Błąd nieopisany");
                    break;
                case "TIMEOUT":
                    status.Text = "Przekroczono czas oczekiwania";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", status.Text);
                    break;
                case "REJECTED_UNSPECIFIED_REASON":
                    status.Text = "Odrzucona";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", status.Text);
                    break;
                case "REJECTED_CB_UNSUPPORTED":
                    status.Text = "Nieobsługiwana funkcjonalność cash-back";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", status.Text);
                    break;
                case "CARD_EXPIRED":
                    status.Text = "Wygasła ważność karty";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", status.Text);
                    break;
                case "CARD_ERROR":
                    status.Text = "Błąd karty";
                    this.Text = "Błąd";
                    wdt1.Create_File("blad", status.Text);
                    this.BackColor = Color.Red;
                    break;
                case "PIN_UNAUTHORIZED":
                    status.Text = "Wprowadzono błędny PIN!";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", status.Text);
                    break;
                case "CARD_UNSUPPORTED":
                    status.Text = "Nieobsługiwana karta.";
                    this.Text = "Błąd";
                    wdt1.Create_File("blad", status.Text);
                    this.BackColor = Color.Red;
                    break;
                case "CANCELLED_BY_USER":
                    status.Text = "Anulowanie przez użytkowanika";
                    this.Text = "Błąd";
                    wdt1.Create_File("blad", status.Text);
                    this.BackColor = Color.Red;
                    break;
                case "EOD_REPORT_DOES_NOT_FETCHED":
                    status.Text = "Raport zamknięcia dnia nie został pobrany";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", status.Text);
                    break;
                // Statuses without a case land here, e.g. REJECTED_BY_HOST or OK_WAIT_FOR_CONFIRM,
                // and so do load errors. The raw label1 text rather than status goes to
                // Create_File, so the original reason is kept.
                default:
                    status.Text = "Błąd";
                    this.Text = "Błąd";
                    this.BackColor = Color.Red;
                    wdt1.Create_File("blad", label1.Text);
                    break;
            }
            // Reached only for outcomes. With Interval set to 1000, the first tick closes the form
            // about one second later.
            timer1.Start();
        }

        /// <summary>
        /// Closes on the first tick, so the result stays on screen for timer1's one-second
        /// interval.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Thin wrapper that reads and writes INI-style files at path through the Win32 profile-string
    /// functions.
    /// </summary>
    public class IniFile : IDisposable
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// Section name
        /// <PARAM name="Key"></PARAM>
        /// Key Name
        /// <PARAM name="Value"></PARAM>
        /// Value Name
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            // The 255-character buffer caps the value: the API truncates longer values to fit, and
            // a missing key or section yields the empty default passed in.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }

        /// <summary>
        /// Clears path and forces a full garbage collection.
        /// </summary>
        public void Dispose() {
            this.path = null;
            GC.Collect();
        }
    }

    /// <summary>
    /// Managed facade over the PBWrapper native calls. Each public method forwards to PBWrapper and
    /// turns a non-zero result into PosBridgeException; Dispose additionally accepts NOINIT.
    /// Transaction results come back asynchronously through the function pointer passed with each
    /// PayApp request and are raised as PayAppTrxEnd.
    /// </summary>
    class PosBridge : IDisposable
    {
        /// <summary>
        /// DEAFULT and AMOUNT_EDIT_DISABLE share 0x8000, so passing DEAFULT sets the same bit.
        /// Flags combine with | and are sent as a uint.
        /// </summary>
        [Flags]
        public enum APPTRX_FLAGS
        {
            DEAFULT = 32768,              // 0x00008000: w obsłudze pin paad musi być zachowany
            NONE = 0,                   // 0x00000000: nie dotyczy
            CONTACLESS_CARD_REQUEST = 1,// 0x00000001: przy użyciu nie należy pokazywać sekcji z obsługą kart zbliżeniowych
            EMV_ADDITIONAL_DATA = 2,    // 0x00000002: żądanie przesłania wszystkich danych (m.in TTE, AC, )
            AMOUNT_EDIT_DISABLE = 32768,// 0x00008000: blokada edycji kwoty zakupu
            EV_HOLD_PRINTING = 4,
            EV_RETURN_CODE = 8,
            SILENT_MODE = 16             // 0x00000010: tryb bez wyświetlania komunikatów, wstawiania kart, itp.
        }


        private const int MIN_MAJOR_VERSION = 1;
        private const int MIN_MINOR_VERSION = 5;
        ushort MajorVersion = 0;
        ushort MinorVersion = 0;
        ushort BuildNumber = 0;
        ushort RevisionNumber = 0;
        /// <summary>
        /// The delegates are kept in fields because only their function pointers go to native code;
        /// without these references the garbage collector could reclaim them while the library can
        /// still call back.
        /// </summary>
        PBWrapper.FnPayAppTrxEnd PayAppInternalTrxEnd_fn = null;
        PBWrapper.FnAppsProcessInfo internal_ProccessInfoFn_fn = null;
        string tid = null;
        /// <summary>
        /// Created once in the constructor and reused by every PayApp request.
        /// </summary>
        IntPtr internal_PayAppTrxEnd_ptr = IntPtr.Zero;
        IntPtr internal_ProccessInfo_ptr = IntPtr.Zero;

        /// <summary>
        /// The pointers are created before Initialization because the progress pointer is handed to
        /// it. loging_to_file is sent as 1 or 0. A non-zero result throws from the constructor, so
        /// no instance is returned.
        /// </summary>
        public PosBridge(string storage_path, string connection_params, string tid, int transmission_timeout, bool loging_to_file, int report_data_cleaning_depth)
        {
            PBWrapper.GetPosBridgeVersion(ref MajorVersion, ref MinorVersion, ref BuildNumber, ref RevisionNumber);
            this.tid = tid;
            internal_PayAppTrxEnd_ptr = Marshal.GetFunctionPointerForDelegate(PayAppInternalTrxEnd_fn = PayAppInternalTrxEnd);
            internal_ProccessInfo_ptr = Marshal.GetFunctionPointerForDelegate(internal_ProccessInfoFn_fn = internal_ProccessInfoFn);
            uint res = PBWrapper.Initialization(storage_path, connection_params, tid, internal_ProccessInfo_ptr, (uint)transmission_timeout, loging_to_file ? 1 : 0, (uint)report_data_cleaning_depth);
            if (res != 0) throw new PosBridgeException(res, "Initialization");
        }

        public string Version { get { return string.Format("{0}.{1}.{2}.{3}", MajorVersion, MinorVersion, BuildNumber, RevisionNumber); } }
        public delegate void FnAppsProcessInfo(POS_APPS application, int phase_id, string phase_description);
        public event FnAppsProcessInfo ProccessInfo;
        /// <summary>
        /// An app code outside POS_APPS makes EnumCast throw instead of raising ProccessInfo.
        /// </summary>
        private void internal_ProccessInfoFn(uint app, uint phase_id, string phase_description)
        {
            if (ProccessInfo != null) ProccessInfo(EnumCast<POS_APPS>((int)app), (int)phase_id, phase_description);
        }
        public void Synchronize()
        {
            uint res = PBWrapper.Synchronize();
            if (res != 0) throw new PosBridgeException(res, "Synchronize");
        }

        /// <summary>
        /// For codes other than OK and NOINIT this throws, so a using block around PosBridge can
        /// end with PosBridgeException.
        /// </summary>
        public void Dispose()
        {
            uint res = PBWrapper.Close();
            // Closing a library that was never initialized (NOINIT) is accepted like success.
            if (res == 0 || res == (uint)PosBridgeException.FN_RES.NOINIT) return;
            throw new PosBridgeException(res, "Close");
        }

        /// <summary>
        /// tid is set to eight spaces before being passed by reference; the caller receives
        /// whatever the native call leaves in it.
        /// </summary>
        public void ConnectionTest(POS_APPS application, out string tid)
        {
            tid = new string(' ', 8);
            uint res = PBWrapper.ConnectionTest((uint)application, ref tid);
            if (res != 0) throw new PosBridgeException(res, "ConnectionTest");
        }

        /// <summary>
        /// Same test when the terminal id is not needed: null is passed by reference and the result
        /// discarded.
        /// </summary>
        public void ConnectionTest(POS_APPS application)
        {
            string tid = null;
            uint res = PBWrapper.ConnectionTest((uint)application, ref tid);
            if (res != 0) throw new PosBridgeException(res, "ConnectionTest");
        }
        /// <summary>
        /// Returns the id given to the constructor, not one read back from the terminal.
        /// </summary>
        public string TID { get { return tid; } }

        public enum POS_APPS
        {
            PAYOPT = 1,//aplikacja do płatności kartą
            UTAOPT = 2,//aplikacja do terminala TUT
            EVOPT = 4,//aplikacja do SIP
            BILLOPT = 5,//aplikacja do płatności rachunków
            DEVSRV = 6,//serwer komponentów zewnętrznych
            LOYOPT = 7,//aplikacja do programów lojalnościowych
            BILLBB = 8,//aplikacja do Billbox
            COUPAPP = 9,//aplikacja kuponowa
            GIFTAPP = 10,//aplikacja do kart podarunkowych
        }

        public enum TRXTYPE
        {
            SELL = 1,  // sprzedaż
            REVERSAL = 2,  // storno
            REFUND = 3,  // zwrot
            CASH = 4,  // wypłata z konta
            PREAUTH = 5,  // autoryzacja wstępna
            PREAUTH_COMPLETION = 6,  // rozliczenie autoryzacji wstępnej
            SELL_CB = 8,  // sprzedaż z CashBack-iem
            READ_CARD_DATA = 60, // odczyt danych karty
            EOD_REPORT = 70, // raport z zamknięcia dnia
            TRX_REPORT = 71  // raport z transakcji
        }
        /// <summary>
        /// Member names matter as well as values: Form1 matches trx_status.ToString() against them,
        /// so renaming a member changes which case is taken.
        /// </summary>
        public enum TRX_STATUS
        {
            OK = 0,
            OK_WAIT_FOR_CONFIRM = 1,
            OK_WAIT_FOR_OPERATOR_DECISION = 2,
            OK_REPORT_DATA = 3,
            REJECTED_BY_HOST = 16,
            REJECTED_INCORRECT_DATA = 17,
            REJECTED_UNSPECIFIED_REASON = 18,
            REJECTED_LAST_TRX_UNAPPROVED = 19,
            REJECTED_CB_UNSUPPORTED = 20,
            REJECTED_INSUFFICIENT_PARAMS = 21,
            REJECTED_INCORRECT_PAYMENT_TYPE = 22,
            REJECTED_UNSUCCESFUL_PAYMENT = 23,
            UNSUFFIFCIENT_FUNDS = 24,
            CARD_EXPIRED = 25,
            CARD_ERROR = 32,
            PIN_UNAUTHORIZED = 33,
            CARD_UNSUPPORTED = 34,
            NO_PAPER_IN_PRINTER = 35,
            SESSION_KEY_HAS_NOT_SET = 36,
            INTERNAL_OPERATION_ERROR = 37,
            CANCELLED_BY_USER = 64,
            TIMEOUT = 65,
            EOD_REPORT_DOES_NOT_FETCHED = 66,
            FUNCTION_NOT_SUPPORTED = 67,
            UNDEFINIED = 128,
            GENERAL_ERROR = 129
        }
        public enum AUTH_MODE
        {
            /// <summary>
            /// Defining UNDEFINIED as -1 in these enums lets EnumCast accept -1 from the native
            /// structure.
            /// </summary>
            UNDEFINIED = -1,
            ONLINE = 1,
            OFFLINE = 3,
            REFERRAL = 4
        }
        public enum CARD_DATA_INPUT_METHOD
        {
            UNDEFINIED = -1,
            MAGNETIC_STRIPE = 2,
            ICC = 5,
            MANUAL_ENTRY = 6,
            CONTACTLESS_ICC = 7,
            CONTACTLESS_MAG_STRIPE = 8
        }
        public enum CARD_HOLDER_AUTH_METHOD
        {
            UNDEFINIED = -1,
            NOT_AUTHENTICATED = 0,
            PIN = 1,
            MANUAL_SIGNATURE = 5
        }
        public enum CARD_HOLDER_AUTH_ENTITY
        {
            UNDEFINIED = -1,
            NOT_AUTHENTICATED = 0,
            ICC = 1,
            AUTHORISING_AGENT = 3,
            MERCHANT = 4,
            OTHER = 5
        }

        /// <summary>
        /// Filled field by field from the native DCC data in PayAppInternalTrxEnd; ToString prints
        /// it only when is_dcc_transaction is true.
        /// </summary>
        public struct PAYAPP_DCC_DATA
        {
            public bool is_dcc_transaction;
            public int currency_amount;
            public int decimal_digits;
            public string currency_code;
            public float currency_rate;
            public string fee_description;
            public int decision_timeout;
            public int decision_id;
        }
        /// <summary>
        /// Managed copy of a transaction result in which null marks absent native values:
        /// operator_code is null for -1, amount_cb for 0, and additional_trx_data when there are no
        /// entries.
        /// </summary>
        public struct PAYAPP_TRXEND
        {
            public TRXTYPE trx_type;
            public int amount;
            public int STAN;
            public string authorization_code;
            public int? operator_code;
            public string tid;
            public DateTime trx_datetime;
            public string masked_pan_number;
            public int? amount_cb;
            public string card_name;
            public CARD_HOLDER_AUTH_METHOD card_holder_auth_method;
            public CARD_DATA_INPUT_METHOD card_holder_input_method;
            public CARD_HOLDER_AUTH_ENTITY card_holder_auth_entity;
            public AUTH_MODE auth_mode;
            public KeyValuePair<UInt16, byte[]>[] additional_trx_data;
            public PAYAPP_DCC_DATA dcc_data;

            /// <summary>
            /// Prints one aligned line per field, then the DCC block only for DCC transactions,
            /// then a count and one hex line per additional entry. decision_timeout and decision_id
            /// are not printed.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat(
                    "trx_type:                  {0}\n" +
                    "amount:                    {1}\n" +
                    "STAN:                      {2}\n" +
                    "auth_code:                 {3}\n" +
                    "oper_code:                 {4}\n" +
                    "TID:                       {5}\n" +
                    "trx_datetime:              {6}\n" +
                    "masked_pan:                {7}\n" +
                    "amount_cb:                 {8}\n" +
                    "card_name:                 {9}\n" +
                    "card_holder_auth_method    {10}\n" +
                    "card_holder_input_method   {11}\n" +
                    "card_holder_auth_entity    {12}\n" +
                    "auth_mode                  {13}\n",
                    trx_type, amount, STAN, authorization_code, operator_code, tid, trx_datetime, masked_pan_number, amount_cb, card_name, card_holder_auth_method, card_holder_input_method, card_holder_auth_entity, auth_mode
                    );
                if (dcc_data.is_dcc_transaction)
                {
                    sb.AppendFormat(
                        "dcc_currency_amount:       {0}\n" +
                        "dcc_decimal_digits:        {1}\n" +
                        "dcc_currency_code:         {2}\n" +
                        "dcc_currency_rate:         {3}\n" +
                        "dcc_fee_descripion:        {4}\n",
                        dcc_data.currency_amount, dcc_data.decimal_digits, dcc_data.currency_code, dcc_data.currency_rate, dcc_data.fee_description
                        );
                }

                // A null array prints as a count of 0.
                sb.AppendFormat("additional_trx_data        [{0}]\n", additional_trx_data != null ? additional_trx_data.Length : 0);
                if (additional_trx_data != null)
                {
                    foreach (KeyValuePair<UInt16, byte[]> p in additional_trx_data)
                    {
                        // The tag is lowercase hex right-aligned to width 4, and the bytes are hex
                        // without dashes: tag 0x5a with bytes 01 AB prints as "  5a:" then a tab
                        // and "01AB".
                        sb.AppendFormat("\t{0,4:x}:\t{1}\n", p.Key, BitConverter.ToString(p.Value).Replace("-", String.Empty));
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// trx_details is null when the native side passes no detail pointer.
        /// </summary>
        public delegate void FnPayAppTrxEnd(TRX_STATUS trx_status, PAYAPP_TRXEND? trx_details);
        public event FnPayAppTrxEnd PayAppTrxEnd;

        /// <summary>
        /// Boxes the int and unboxes it as T, which works for enums with an int underlying type.
        /// EnumCast&lt;TRX_STATUS&gt;(65) gives TIMEOUT, while 99 throws because no member has that
        /// value.
        /// </summary>
        private T EnumCast<T>(int val)
        {
            if (!Enum.IsDefined(typeof(T), val)) throw new Exception(string.Format("Nieprawidłowa wartość [{0}] przy próbie rzutowania na typ [{1}]", val, typeof(T).Name));
            return (T)((System.Object)val);
        }
        /// <summary>
        /// A null cashback becomes 0 and a null operator code becomes -1, the same -1 that
        /// PayAppInternalTrxEnd reads back as no operator.
        /// </summary>
        public void PayAppSell(int amount, int? cb_amount, string payment_title, APPTRX_FLAGS flags, int? operator_code)
        {
            uint res = PBWrapper.PayAppSell(internal_PayAppTrxEnd_ptr, (uint)amount, (uint)(cb_amount ?? 0), payment_title, (uint)flags, operator_code ?? -1);
            if (res != 0) throw new PosBridgeException(res, "PayAppSell");
        }
        public void PayAppRefund(int amount, APPTRX_FLAGS flags, int? operator_code)
        {
            uint res = PBWrapper.PayAppRefund(internal_PayAppTrxEnd_ptr, (uint)amount, (uint)flags, operator_code ?? -1);
            if (res != 0) throw new PosBridgeException(res, "PayAppRefund");
        }
        public void PayAppReversal(int amount, int STAN, APPTRX_FLAGS flags, int? operator_code)
        {
            uint res = PBWrapper.PayAppReversal(internal_PayAppTrxEnd_ptr, (uint)amount, (uint)STAN, (uint)flags, operator_code ?? -1);
            if (res != 0) throw new PosBridgeException(res, "PayAppReversal");
        }
        public void PayAppEodReportRequest(int? operator_code)
        {
            uint res = PBWrapper.PayAppEodReportRequest(internal_PayAppTrxEnd_ptr, operator_code ?? -1);
            if (res != 0) throw new PosBridgeException(res, "PayAppEodReportRequest");
        }
        public void PayAppPosReportRequest(bool eod_report, ref uint records_count, int? operator_code)
        {
            uint res = PBWrapper.PayAppPosReportRequest(internal_PayAppTrxEnd_ptr, eod_report, ref records_count, operator_code ?? -1);
            if (res != 0) throw new PosBridgeException(res, "PayAppPosReportRequest");
        }
        /// <summary>
        /// Native end-of-transaction callback. Without subscribers the result is dropped unread.
        /// Otherwise the status is validated, any detail structure is copied out of native memory,
        /// and PayAppTrxEnd is raised. Any exception, including one thrown by a subscriber, is
        /// caught and reported as a progress message with phase -1 instead of leaving this method.
        /// </summary>
        private void PayAppInternalTrxEnd(uint trx_status, IntPtr trx_details_ptr)
        {
            if (PayAppTrxEnd != null)
            {

                try
                {
                    TRX_STATUS status = EnumCast<TRX_STATUS>((int)trx_status);
                    PAYAPP_TRXEND? details = null;
                    if (trx_details_ptr != IntPtr.Zero)
                    {

                        PBWrapper.PB_PAYAPP_TRXEND mtrxend_details = (PBWrapper.PB_PAYAPP_TRXEND)Marshal.PtrToStructure(trx_details_ptr, typeof(PBWrapper.PB_PAYAPP_TRXEND));
                        List<KeyValuePair<ushort, byte[]>> additionals = new List<KeyValuePair<ushort, byte[]>>();
                        for (int i = 0; i < mtrxend_details.additional_data_count; i++)
                        {
                            // The additional data is a contiguous native array: element i starts
                            // at the base address plus i times the element size, so with a 16-byte
                            // element the entry at i = 2 starts 32 bytes in.
                            PBWrapper.PB_PAYAPP_ADDITIONAL_DATA data = (PBWrapper.PB_PAYAPP_ADDITIONAL_DATA)Marshal.PtrToStructure(new IntPtr(mtrxend_details.additional_data.ToInt64() + i * Marshal.SizeOf(typeof(PBWrapper.PB_PAYAPP_ADDITIONAL_DATA))), typeof(PBWrapper.PB_PAYAPP_ADDITIONAL_DATA));
                            byte[] bytes = new byte[data.length];
                            // Copies the bytes into a managed array so the data no longer depends
                            // on native memory after the callback returns.
                            Marshal.Copy(data.value, bytes, 0, data.length);
                            additionals.Add(new KeyValuePair<ushort, byte[]>(data.tag, bytes));
                        }
                        // Each EnumCast here and the DateTime constructor throw on values they
                        // reject, such as an undefined enum code or a zero month. That sends the
                        // whole result to the catch below, and subscribers never receive it.
                        details = new PAYAPP_TRXEND()
                        {
                            amount = (int)mtrxend_details.amount,
                            authorization_code = mtrxend_details.authorization_code,
                            masked_pan_number = mtrxend_details.masked_pan_number,
                            operator_code = (mtrxend_details.operator_code != -1) ? (int?)mtrxend_details.operator_code : null,
                            STAN = (int)mtrxend_details.STAN,
                            tid = mtrxend_details.tid,
                            trx_datetime = new DateTime(mtrxend_details.trx_datetime.wYear, mtrxend_details.trx_datetime.wMonth, mtrxend_details.trx_datetime.wDay, mtrxend_details.trx_datetime.wHour, mtrxend_details.trx_datetime.wMinute, mtrxend_details.trx_datetime.wSecond),
                            trx_type = EnumCast<TRXTYPE>(mtrxend_details.trx_type),
                            amount_cb = (mtrxend_details.amount_cb != 0) ? (int?)mtrxend_details.amount_cb : null,
                            card_name = mtrxend_details.card_name,
                            card_holder_auth_method = EnumCast<CARD_HOLDER_AUTH_METHOD>(mtrxend_details.card_holder_auth_method),
                            card_holder_input_method = EnumCast<CARD_DATA_INPUT_METHOD>(mtrxend_details.card_holder_input_method),
                            card_holder_auth_entity = EnumCast<CARD_HOLDER_AUTH_ENTITY>(mtrxend_details.card_holder_auth_entity),
                            auth_mode = EnumCast<AUTH_MODE>(mtrxend_details.auth_mode),
                            additional_trx_data = (additionals.Count > 0) ? additionals.ToArray() : null,
                            dcc_data = new PAYAPP_DCC_DATA()
                            {
                                is_dcc_transaction = mtrxend_details.dcc_data.is_dcc_transaction,
                                currency_amount = (int)mtrxend_details.dcc_data.currency_amount,
                                decimal_digits = (int)mtrxend_details.dcc_data.decimal_digits,
                                currency_code = mtrxend_details.dcc_data.currency_code,
                                currency_rate = mtrxend_details.dcc_data.currency_rate,
                                fee_description = mtrxend_details.dcc_data.fee_description,
                                decision_timeout = (int)mtrxend_details.dcc_data.decision_timeout,
                                decision_id = (int)mtrxend_details.dcc_data.decision_id
                            }
                        };
                    }
                    PayAppTrxEnd(status, details);
                }
                catch (Exception e)
                {
                    // In Form1 this arrives with the progress prefix, so it is shown but does not
                    // start the close timer.
                    if (ProccessInfo != null) ProccessInfo(POS_APPS.PAYOPT, -1, "Błąd proxy: " + e.Message);
                }
            }
        }
    }
    /// <summary>
    /// Carries the native result code and the name of the API call that returned it.
    /// </summary>
    class PosBridgeException : Exception
    {
        public enum FN_RES
        {
            OK = 0,
            TIMEOUT = 1,
            POS_BROKEN_DATA = 2,
            POS_BINDED = 3,
            INCORRECT_PARAMS = 4,
            RESOURCES_ERROR = 8,
            ERROR = 9,
            NOINIT = 10,
            UNSPECIFIED = -1
        }
        string APIProcedure;

        FN_RES fn_res = FN_RES.UNSPECIFIED;
        public PosBridgeException(uint error_code, string APIProcedure)
        {
            this.APIProcedure = APIProcedure;
            // Codes without a matching member keep UNSPECIFIED: 10 maps to NOINIT, while 5 stays
            // UNSPECIFIED.
            if (Enum.IsDefined(typeof(FN_RES), (int)error_code)) fn_res = (FN_RES)(int)error_code;
        }

        public FN_RES GetErrorCode { get { return fn_res; } }
        public string GetAPIProcedure { get { return APIProcedure; } }

        /// <summary>
        /// Built on each read. Code 10 from Close gives "[Close] biblioteka niezainicjowana". OK
        /// has no case and returns the default text without the procedure name.
        /// </summary>
        public override string Message
        {
            get
            {
                string s_with_error = null;
                switch (fn_res)
                {
                    case FN_RES.TIMEOUT: s_with_error = "Nastąpił timeout wywołania"; break;
                    case FN_RES.POS_BROKEN_DATA: s_with_error = "Nieprawidłowe dane odesłane przzez terminal POS"; break;
                    case FN_RES.POS_BINDED: s_with_error = "Terminal wywłaszczony przez innego hosta"; break;
                    case FN_RES.INCORRECT_PARAMS: s_with_error = "Nieprawidłowe parametry przekazane do funkcji"; break;
                    case FN_RES.RESOURCES_ERROR: s_with_error = "Błąd dostępu do zasobów systemowych"; break;
                    case FN_RES.ERROR: s_with_error = "Ogólny błąd wywołania"; break;
                    case FN_RES.NOINIT: s_with_error = "biblioteka niezainicjowana"; break;
                    case FN_RES.UNSPECIFIED: s_with_error = "Błąd niezdefiniowany"; break;
                    default: return "Nieznany błąd";
                }
                return string.Format("[{0}] {1}", APIProcedure, s_with_error);
            }
        }
    }
}

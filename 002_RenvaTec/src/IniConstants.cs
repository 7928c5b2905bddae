/*
 * Gives names to the sections and keys of an INI configuration file as string constants, with one
 * struct per section. A caller passes one section name and one key name to an INI reader, as
 * Wydaj_Dane_z_pliku does with Transaction/Amount1 and Configuration/Tid.
 */
namespace RenvaTec
{
    /// <summary>
    /// Represents an IniSection.
    /// </summary>
    struct IniSection
    {
        /// <summary>
        /// Each value is matched against the bracketed section header text in the file.
        /// </summary>
        public const string TRANSACTION = "Transaction";
        public const string CONFIGURATION = "Configuration";
        public const string MOBILE_TOP_UP = "MobileTopUp";
        public const string TAX_FREE_REFUND = "TaxFreeRefund";
    }

    /// <summary>
    /// Represents an IniTransactionKey.
    /// </summary>
    struct IniTransactionKey
    {
        public const string AMOUNT_1_LABEL = "Amount1Label";
        public const string AMOUNT_1 = "Amount1";
        public const string CUSTOM_LINE_1 = "CustomLine1";
        public const string CASHIER_ID = "CashierID";
        public const string TABLE_ID = "TableID";
    }

    /// <summary>
    /// Represents an IniConfigurationKey.
    /// </summary>
    struct IniConfigurationKey
    {
        public const string TERMINAL_IP_ADDRESS = "TerminalIPAddress";
        public const string TID = "Tid";
        public const string SSL_CERT_PATH = "CertificationPath";
    }

    /// <summary>
    /// Represents an IniMobileTopUpKey.
    /// </summary>
    struct IniMobileTopUpKey
    {
        /// <summary>
        /// This is the same key text as IniTransactionKey.CASHIER_ID, but it is read under the
        /// MobileTopUp section, so the two keys are separate entries.
        /// </summary>
        public const string CASHIER_ID = "CashierID";
        public const string GSM_PASSWORD = "GSMPassword";
    }

    /// <summary>
    /// Represents an IniTFRKey.
    /// </summary>
    struct IniTFRKey
    {
        public const string FORM_NUMBER = "FormNumber";
    }
}

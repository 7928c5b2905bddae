/*
 * Declares the managed view of the native PosBridge library: structs that mirror its data layouts,
 * delegate types for its callbacks, and P/Invoke entry points loaded from a fixed path. A caller
 * starts the library with Initialization. It then starts a payment, refund, reversal or report
 * call, passing a callback pointer. Results come back through FnPayAppTrxEnd as a status and a raw
 * pointer to transaction details. Close ends the session.
 */
using System;
using System.Runtime.InteropServices;

namespace RenvaTec
{
    class PBWrapper
    {

        // PosBridge DLL import definitions

        public struct SYSTEMTIME
        {
            /// <summary>
            /// Holds eight 16-bit fields in the Win32 SYSTEMTIME order. The order must not change,
            /// because the struct is embedded by value in PB_PAYAPP_TRXEND.
            /// </summary>
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        public struct PB_PAYAPP_ADDITIONAL_DATA
        {
            public UInt16 tag;
            public Int32 length;
            /// <summary>
            /// Holds a raw unmanaged pointer, so the managed side must read the bytes itself, using
            /// the length field next to it.
            /// </summary>
            public IntPtr value;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PB_PAYAPP_DCC_DATA
        {
            /// <summary>
            /// With default marshalling, a bool field becomes a 4-byte Win32 BOOL. Changing its
            /// type would shift every field after it.
            /// </summary>
            public bool is_dcc_transaction;
            public uint currency_amount;
            public uint decimal_digits;
            /// <summary>
            /// ByValTStr embeds a fixed character array, and SizeConst includes the terminating
            /// null. That leaves room for 3 characters here; longer strings are truncated.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
            public String currency_code;
            public float currency_rate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public String fee_description;
            public uint decision_timeout;
            public uint decision_id;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PB_PAYAPP_TRXEND
        {
            /// <summary>
            /// Fields are laid out sequentially and must match the native struct exactly, including
            /// each inline string width. The marshaller copies them in declaration order.
            /// </summary>
            public Int32 trx_type;
            public uint amount;
            public uint STAN;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public String authorization_code;
            public Int32 operator_code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public String tid;
            public SYSTEMTIME trx_datetime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public String masked_pan_number;
            public uint amount_cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public String card_name;
            public Int32 card_holder_auth_method;
            public Int32 card_holder_input_method;
            public Int32 card_holder_auth_entity;
            public Int32 auth_mode;
            public Int32 additional_data_count;
            /// <summary>
            /// Points to additional_data_count consecutive PB_PAYAPP_ADDITIONAL_DATA entries in
            /// native memory.
            /// </summary>
            public IntPtr additional_data;
            public PB_PAYAPP_DCC_DATA dcc_data;
        };

        /// <summary>
        /// These callbacks reach native code as IntPtr values. The delegate instance must stay
        /// referenced for as long as the library may call it, or the garbage collector can reclaim
        /// it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FnAppsProcessInfo(uint application, uint phase_id, String phase_description);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void FnPayAppTrxEnd(uint trx_status, IntPtr trx_details_ptr);

        /// <summary>
        /// The library is loaded from this absolute path on the first call. If the file is absent,
        /// that call throws DllNotFoundException.
        /// </summary>
        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll", CharSet = CharSet.Unicode)]
        public static extern uint Initialization
        (
            string storage_path,
            string connection_params,
            string tid,
            IntPtr ProccessInfoCallback,
            uint transmission_timeout,
            int loging_to_file,
            uint report_data_cleaning_depth
        );

        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint Synchronize();

        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint Close();

        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint GetPosBridgeVersion
        (
            ref ushort MajorVersion,
            ref ushort MinorVersion,
            ref ushort BuildNumber,
            ref ushort RevisionNumber
        );

        /// <summary>
        /// VBByRefStr passes the string so native code can write into it. The modified text is then
        /// copied back into tid.
        /// </summary>
        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll", CharSet = CharSet.Unicode)]
        public static extern uint ConnectionTest
        (
            uint application,
            [MarshalAs(UnmanagedType.VBByRefStr)] ref String tid
        );


        /// <summary>
        /// CharSet.Unicode makes payment_title go as a UTF-16 string, matching the Unicode
        /// callbacks and structs.
        /// </summary>
        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll", CharSet = CharSet.Unicode)]
        public static extern uint PayAppSell
        (
            IntPtr trx_end_callback,
            uint amount,
            uint cb_amount,
            String payment_title,
            uint flags,
            int operator_code
        );

        /// <summary>
        /// This import and the ones after it set no CharSet. That only matters for string
        /// parameters, and they have none.
        /// </summary>
        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint PayAppRefund
        (
            IntPtr trx_end_callback,
            uint amount,
            uint flags,
            int operator_code
        );

        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint PayAppReversal
        (
            IntPtr trx_end_callback,
            uint amount,
            uint STAN,
            uint flags,
            int operator_code
        );

        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint PayAppEodReportRequest
        (
            IntPtr trx_end_callback,
            int operator_code
        );

        /// <summary>
        /// The bool eod_report is marshalled as a 4-byte BOOL. records_count is passed by
        /// reference, so the native side can write a count back into it.
        /// </summary>
        [DllImport("C:\\TaltavioPinPad\\PosBridge.dll")]
        public static extern uint PayAppPosReportRequest
        (
            IntPtr trx_end_callback,
            bool eod_report,
            ref uint records_count,
            int operator_code
        );


        /// <summary>
        /// The values are not contiguous: 3 is skipped. They must match the native application
        /// identifiers that the uint application parameters expect.
        /// </summary>
        private enum PB_POS_APPS
        {
            PB_PA_PAYOPT = 1,   // Pay operation - sales transactions
            PB_PA_UTAOPT = 2,   // UTA operation – Unattended Transaction Acceptance application
            PB_PA_EVOPT = 4,   // EVO operation – Electronic Voucher application
            PB_PA_BILLOPT = 5,   // BILL operation  - bill-payment application
            PB_PA_DEVSRV = 6,   // DevSrv – device services (DEP, POWER)
            PB_PA_LOYOPT = 7,   // LOYALTY - loyalty
            PB_PA_BILLBB = 8,   // Box Bill payment
            PB_PA_COUPAPP = 9,   // Non MSR coupon application
            PB_PA_GIFTAPP = 10   // Application supporting closed-use card for gifts
        }
    }
}

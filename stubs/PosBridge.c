/*
 * Stand-in for the PIN pad maker's native PosBridge library (C:\TaltavioPinPad\PosBridge.dll),
 * which drives a card terminal and can't be had here. Mapped from that DllImport name by the
 * dllmap in 002_RenvaTec/App.config. It holds only what a sale calls: GetPosBridgeVersion,
 * Initialization, Synchronize and PayAppSell. No terminal is asked: PayAppSell returns at once,
 * then a thread of its own waits as a terminal waits for the customer, reports progress phases of
 * application 1 and ends the sale with the status given by the environment setting
 * POSBRIDGE_TRX_STATUS (default 0, OK). POSBRIDGE_DELAY sets that wait in seconds (default 1); with
 * 0 the terminal answers at once, within the PayAppSell call. The structures follow PBWrapper's
 * declarations.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <uchar.h>
#include <unistd.h>

enum { FN_OK = 0, FN_RESOURCES_ERROR = 8, FN_NOINIT = 10 };
enum { PAYOPT = 1, SELL = 1, PIN = 1, ICC = 5, AUTHORISING_AGENT = 3, ONLINE = 1 };

typedef void (*process_info_fn)(uint32_t application, uint32_t phase_id, const char16_t *phase_description);
typedef void (*trx_end_fn)(uint32_t trx_status, void *trx_details);

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
    int32_t is_dcc_transaction;
    uint32_t currency_amount;
    uint32_t decimal_digits;
    char16_t currency_code[4];
    float currency_rate;
    char16_t fee_description[21];
    uint32_t decision_timeout;
    uint32_t decision_id;
} PB_PAYAPP_DCC_DATA;

typedef struct {
    int32_t trx_type;
    uint32_t amount;
    uint32_t STAN;
    char16_t authorization_code[13];
    int32_t operator_code;
    char16_t tid[9];
    SYSTEMTIME trx_datetime;
    char16_t masked_pan_number[20];
    uint32_t amount_cb;
    char16_t card_name[33];
    int32_t card_holder_auth_method;
    int32_t card_holder_input_method;
    int32_t card_holder_auth_entity;
    int32_t auth_mode;
    int32_t additional_data_count;
    void *additional_data;
    PB_PAYAPP_DCC_DATA dcc_data;
} PB_PAYAPP_TRXEND;

struct sale {
    trx_end_fn trx_end;
    uint32_t amount, cb_amount;
    int32_t operator_code;
};

static process_info_fn process_info;
static char16_t terminal_id[9];
static uint32_t stan;
static int initialized;
static unsigned delay;

uint32_t GetPosBridgeVersion(uint16_t *major, uint16_t *minor, uint16_t *build, uint16_t *revision)
{
    *major = 1;
    *minor = 5;
    *build = 0;
    *revision = 0;
    return FN_OK;
}

uint32_t Initialization(const char16_t *storage_path, const char16_t *connection_params, const char16_t *tid,
                        process_info_fn callback, uint32_t transmission_timeout, int32_t logging_to_file,
                        uint32_t report_data_cleaning_depth)
{
    size_t i = 0;
    for (; tid && tid[i] && i < 8; i++) terminal_id[i] = tid[i];
    terminal_id[i] = 0;
    process_info = callback;
    initialized = 1;
    return FN_OK;
}

uint32_t Synchronize(void)
{
    return initialized ? FN_OK : FN_NOINIT;
}

static void report(uint32_t phase_id, const char16_t *phase_description)
{
    sleep(delay);
    if (process_info) process_info(PAYOPT, phase_id, phase_description);
}

static void *run_sale(void *argument)
{
    struct sale *sale = argument;
    const char *status = getenv("POSBRIDGE_TRX_STATUS");
    PB_PAYAPP_TRXEND trx;
    struct tm now;
    time_t clock = time(NULL);
    size_t i;
    char code[13];

    report(1, u"Włóż lub zbliż kartę");
    report(2, u"Autoryzacja transakcji");
    sleep(delay);

    memset(&trx, 0, sizeof trx);
    localtime_r(&clock, &now);
    trx.trx_type = SELL;
    trx.amount = sale->amount;
    trx.amount_cb = sale->cb_amount;
    trx.operator_code = sale->operator_code;
    trx.STAN = __sync_add_and_fetch(&stan, 1);
    snprintf(code, sizeof code, "%06u", trx.STAN);
    for (i = 0; code[i]; i++) trx.authorization_code[i] = code[i];
    memcpy(trx.tid, terminal_id, sizeof trx.tid);
    trx.trx_datetime = (SYSTEMTIME){ now.tm_year + 1900, now.tm_mon + 1, now.tm_wday, now.tm_mday,
                                     now.tm_hour, now.tm_min, now.tm_sec, 0 };
    trx.card_holder_auth_method = PIN;
    trx.card_holder_input_method = ICC;
    trx.card_holder_auth_entity = AUTHORISING_AGENT;
    trx.auth_mode = ONLINE;

    sale->trx_end(status ? (uint32_t)atoi(status) : 0, &trx);
    free(sale);
    return NULL;
}

uint32_t PayAppSell(trx_end_fn trx_end_callback, uint32_t amount, uint32_t cb_amount, const char16_t *payment_title,
                    uint32_t flags, int32_t operator_code)
{
    pthread_t thread;
    struct sale *sale;
    const char *wait = getenv("POSBRIDGE_DELAY");

    if (!initialized) return FN_NOINIT;
    sale = malloc(sizeof *sale);
    if (!sale) return FN_RESOURCES_ERROR;
    *sale = (struct sale){ trx_end_callback, amount, cb_amount, operator_code };
    delay = wait ? (unsigned)atoi(wait) : 1;
    if (delay == 0) {
        run_sale(sale);
        return FN_OK;
    }
    if (pthread_create(&thread, NULL, run_sale, sale) != 0) {
        free(sale);
        return FN_RESOURCES_ERROR;
    }
    pthread_detach(thread);
    return FN_OK;
}

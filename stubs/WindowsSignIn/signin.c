/* Stand-in for Windows sign-in (Integrated Security) on this machine.
 * Mono's SqlClient asks GSSAPI (through the System.Net.Security.Native entry points) for a
 * Kerberos token before it sends its login; with no Kerberos realm that fails. This library
 * exports the same NetSecurityNative_* entry points and hands back a fixed token, so the login
 * reaches the SQL Server stand-in, which accepts it as a Windows login. Built by
 * scripts/services.sh with cc and mapped through a MONO_CONFIG copy of Mono's config. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint64_t length; uint8_t* data; } PAL_GssBuffer;

static void fill(PAL_GssBuffer* b, const char* s) {
    if (!b) return;
    b->length = strlen(s);
    b->data = (uint8_t*)malloc(b->length + 1);
    memcpy(b->data, s, b->length + 1);
}
static void* handle(void) { return malloc(8); }

void NetSecurityNative_ReleaseGssBuffer(void* buffer, uint64_t length) { (void)length; free(buffer); }
uint32_t NetSecurityNative_DisplayMinorStatus(uint32_t* minor, uint32_t status, PAL_GssBuffer* out) { *minor = 0; (void)status; fill(out, "stand-in sign-in"); return 0; }
uint32_t NetSecurityNative_DisplayMajorStatus(uint32_t* minor, uint32_t status, PAL_GssBuffer* out) { *minor = 0; (void)status; fill(out, "stand-in sign-in"); return 0; }
uint32_t NetSecurityNative_ImportUserName(uint32_t* minor, char* name, uint32_t len, void** out) { (void)name; (void)len; *minor = 0; *out = handle(); return 0; }
uint32_t NetSecurityNative_ImportPrincipalName(uint32_t* minor, char* name, uint32_t len, void** out) { (void)name; (void)len; *minor = 0; *out = handle(); return 0; }
uint32_t NetSecurityNative_ReleaseName(uint32_t* minor, void** name) { *minor = 0; if (name && *name) { free(*name); *name = NULL; } return 0; }
uint32_t NetSecurityNative_InitiateCredSpNego(uint32_t* minor, void* name, void** cred) { (void)name; *minor = 0; *cred = handle(); return 0; }
uint32_t NetSecurityNative_InitiateCredWithPassword(uint32_t* minor, int32_t isNtlm, void* name, char* pwd, uint32_t len, void** cred) { (void)isNtlm; (void)name; (void)pwd; (void)len; *minor = 0; *cred = handle(); return 0; }
uint32_t NetSecurityNative_ReleaseCred(uint32_t* minor, void** cred) { *minor = 0; if (cred && *cred) { free(*cred); *cred = NULL; } return 0; }
/* Both entry points share this body; it is static so that Mono's own library, already loaded,
 * cannot stand in for it. */
static uint32_t init_context(uint32_t* minor, void** ctx, uint32_t reqFlags, PAL_GssBuffer* out, uint32_t* retFlags, int32_t* isNtlmUsed) {
    *minor = 0;
    if (!*ctx) *ctx = handle();
    fill(out, "STAND-IN-SIGNIN");
    if (retFlags) *retFlags = reqFlags;
    if (isNtlmUsed) *isNtlmUsed = 0;
    return 0;
}
uint32_t NetSecurityNative_InitSecContextEx(uint32_t* minor, void* cred, void** ctx, uint32_t isNtlm, void* cbt, int32_t cbtSize,
        void* target, uint32_t reqFlags, uint8_t* in, uint32_t inLen, PAL_GssBuffer* out, uint32_t* retFlags, int32_t* isNtlmUsed) {
    (void)cred; (void)isNtlm; (void)cbt; (void)cbtSize; (void)target; (void)in; (void)inLen;
    return init_context(minor, ctx, reqFlags, out, retFlags, isNtlmUsed);
}
uint32_t NetSecurityNative_InitSecContext(uint32_t* minor, void* cred, void** ctx, uint32_t isNtlm, void* target, uint32_t reqFlags,
        uint8_t* in, uint32_t inLen, PAL_GssBuffer* out, uint32_t* retFlags, int32_t* isNtlmUsed) {
    (void)cred; (void)isNtlm; (void)target; (void)in; (void)inLen;
    return init_context(minor, ctx, reqFlags, out, retFlags, isNtlmUsed);
}
uint32_t NetSecurityNative_AcceptSecContext(uint32_t* minor, void** ctx, uint8_t* in, uint32_t inLen, PAL_GssBuffer* out) {
    (void)in; (void)inLen; *minor = 0; if (!*ctx) *ctx = handle(); fill(out, ""); return 0;
}
uint32_t NetSecurityNative_DeleteSecContext(uint32_t* minor, void** ctx) { *minor = 0; if (ctx && *ctx) { free(*ctx); *ctx = NULL; } return 0; }
uint32_t NetSecurityNative_GetUser(uint32_t* minor, void* ctx, PAL_GssBuffer* out) { (void)ctx; *minor = 0; fill(out, "stand-in"); return 0; }
uint32_t NetSecurityNative_Wrap(uint32_t* minor, void* ctx, int32_t encrypt, uint8_t* in, int32_t offset, int32_t count, PAL_GssBuffer* out) {
    (void)ctx; (void)encrypt; *minor = 0; out->length = count; out->data = (uint8_t*)malloc(count + 1); memcpy(out->data, in + offset, count); return 0;
}
uint32_t NetSecurityNative_Unwrap(uint32_t* minor, void* ctx, uint8_t* in, int32_t offset, int32_t count, PAL_GssBuffer* out) {
    (void)ctx; *minor = 0; out->length = count; out->data = (uint8_t*)malloc(count + 1); memcpy(out->data, in + offset, count); return 0;
}
int32_t NetSecurityNative_IsNtlmInstalled(void) { return 0; }

/* VmoLib's audio exports (VmoAcm.cs, VmoAudio.cs): WAV codec conversion, duration, time-stretch. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <spandsp/telephony.h>
#include <spandsp/g711.h>
#include <spandsp/gsm0610.h>
#include <bcg729/encoder.h>
#include <bcg729/decoder.h>
#include <sonic.h>

/* WAVE format tags (the values of VMOLibrary.Audio.WaveFmt). G.729 is accepted as 0x133 or 0x83. */
#define TAG_PCM    0x0001
#define TAG_ALAW   0x0006
#define TAG_MULAW  0x0007
#define TAG_GSM610 0x0031
#define TAG_G729   0x0133
#define TAG_G729A  0x0083

#define GSM_BLOCK_SAMPLES 320
#define GSM_BLOCK_BYTES   65
#define G729_FRAME_SAMPLES 80
#define G729_FRAME_BYTES   10

typedef struct {
    int tag, channels, rate, bits;
    const uint8_t *data;
    uint32_t data_len;
} wav_info;

static uint32_t rd16(const uint8_t *p) { return p[0] | (p[1] << 8); }
static uint32_t rd32(const uint8_t *p) { return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24); }
static void wr16(uint8_t *p, uint32_t v) { p[0] = v; p[1] = v >> 8; }
static void wr32(uint8_t *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static int is_g729(int tag) { return tag == TAG_G729 || tag == TAG_G729A; }

/* Reads a whole WAV image: RIFF/WAVE, fmt, data (other chunks skipped). */
static int parse_wav(const uint8_t *b, uint32_t len, wav_info *w)
{
    uint32_t pos = 12;
    int have_fmt = 0;
    memset(w, 0, sizeof *w);
    if (!b || len < 12 || memcmp(b, "RIFF", 4) || memcmp(b + 8, "WAVE", 4))
        return -1;
    while (pos + 8 <= len) {
        const uint8_t *c = b + pos;
        uint32_t size = rd32(c + 4), avail = len - pos - 8;
        if (!memcmp(c, "fmt ", 4) && size >= 16 && avail >= 16) {
            w->tag = rd16(c + 8);
            w->channels = rd16(c + 10);
            w->rate = rd32(c + 12);
            w->bits = rd16(c + 22);
            have_fmt = 1;
        } else if (!memcmp(c, "data", 4)) {
            w->data = c + 8;
            w->data_len = size < avail ? size : avail;  /* a short or streamed file ends early */
            break;
        }
        if (size > avail)
            break;
        pos += 8 + size + (size & 1);
    }
    if (!have_fmt || !w->data || w->channels < 1 || w->rate < 1)
        return -1;
    return 0;
}

/* Number of sample frames the data chunk holds (whole codec frames, as sox counts), or -1 if unsupported. */
static int64_t wav_samples(const wav_info *w)
{
    switch (w->tag) {
    case TAG_PCM:
        if (w->bits != 8 && w->bits != 16)
            return -1;
        return w->data_len / (w->channels * (w->bits / 8));
    case TAG_ALAW:
    case TAG_MULAW:
        return w->data_len / w->channels;
    case TAG_GSM610:
        if (w->channels != 1)
            return -1;
        return (int64_t)(w->data_len / GSM_BLOCK_BYTES) * GSM_BLOCK_SAMPLES;
    default:
        if (is_g729(w->tag) && w->channels == 1)
            return (int64_t)(w->data_len / G729_FRAME_BYTES) * G729_FRAME_SAMPLES;
        return -1;
    }
}

/* Decodes the data chunk to 16-bit PCM (interleaved if several channels); *n = sample frames. */
static int16_t *decode(const wav_info *w, uint32_t *n)
{
    int64_t frames = wav_samples(w);
    uint32_t i, count;
    int16_t *pcm;
    if (frames < 0)
        return NULL;
    count = (uint32_t)frames * w->channels;
    pcm = malloc((count ? count : 1) * sizeof(int16_t));
    if (!pcm)
        return NULL;
    if (w->tag == TAG_PCM) {
        for (i = 0; i < count; i++)
            pcm[i] = w->bits == 16 ? (int16_t)rd16(w->data + 2 * i) : (int16_t)((w->data[i] - 128) << 8);
    } else if (w->tag == TAG_ALAW || w->tag == TAG_MULAW) {
        g711_state_t *s = g711_init(NULL, w->tag == TAG_ALAW ? G711_ALAW : G711_ULAW);
        g711_decode(s, pcm, w->data, count);
        g711_free(s);
    } else if (w->tag == TAG_GSM610) {
        gsm0610_state_t *s = gsm0610_init(NULL, GSM0610_PACKING_WAV49);
        gsm0610_decode(s, pcm, w->data, count / GSM_BLOCK_SAMPLES * GSM_BLOCK_BYTES);
        gsm0610_free(s);
    } else {
        bcg729DecoderChannelContextStruct *s = initBcg729DecoderChannel();
        for (i = 0; i < count / G729_FRAME_SAMPLES; i++)
            bcg729Decoder(s, w->data + i * G729_FRAME_BYTES, G729_FRAME_BYTES, 0, 0, 0, pcm + i * G729_FRAME_SAMPLES);
        closeBcg729DecoderChannel(s);
    }
    *n = count / w->channels;
    return pcm;
}

/* Writes RIFF, fmt (16 bytes for PCM, else 18 + extra), fact for non-PCM, data header; returns header size. */
static uint32_t write_header(uint8_t *o, int tag, int channels, int rate, int bits, int block_align,
                             uint32_t avg_bytes, int samples_per_block, uint32_t samples, uint32_t data_len)
{
    uint32_t fmt_len = tag == TAG_PCM ? 16 : (samples_per_block ? 20 : 18);
    uint32_t p = 12;
    memcpy(o, "RIFF", 4);
    memcpy(o + 8, "WAVE", 4);
    memcpy(o + p, "fmt ", 4);
    wr32(o + p + 4, fmt_len);
    wr16(o + p + 8, tag);
    wr16(o + p + 10, channels);
    wr32(o + p + 12, rate);
    wr32(o + p + 16, avg_bytes);
    wr16(o + p + 20, block_align);
    wr16(o + p + 22, bits);
    if (fmt_len >= 18)
        wr16(o + p + 24, fmt_len - 18);
    if (fmt_len == 20)
        wr16(o + p + 26, samples_per_block);
    p += 8 + fmt_len;
    if (tag != TAG_PCM) {
        memcpy(o + p, "fact", 4);
        wr32(o + p + 4, 4);
        wr32(o + p + 8, samples);
        p += 12;
    }
    memcpy(o + p, "data", 4);
    wr32(o + p + 4, data_len);
    p += 8;
    wr32(o + 4, p - 8 + data_len + (data_len & 1));
    return p;
}

/* Encodes PCM (frames of `channels` samples) into a canonical WAV image of format `tag`. */
static uint8_t *encode(int tag, const int16_t *pcm, uint32_t n, int channels, int rate, uint32_t *out_len)
{
    uint32_t data_len, hdr, i, padded;
    uint8_t *o;
    if (tag != TAG_PCM && (channels != 1 || rate != 8000))
        return NULL;
    switch (tag) {
    case TAG_PCM: data_len = n * channels * 2; break;
    case TAG_ALAW: case TAG_MULAW: data_len = n; break;
    case TAG_GSM610: data_len = (n + GSM_BLOCK_SAMPLES - 1) / GSM_BLOCK_SAMPLES * GSM_BLOCK_BYTES; break;
    default:
        if (!is_g729(tag))
            return NULL;
        data_len = (n + G729_FRAME_SAMPLES - 1) / G729_FRAME_SAMPLES * G729_FRAME_BYTES;
    }
    o = calloc(1, 64 + data_len + 1);
    if (!o)
        return NULL;
    if (tag == TAG_PCM) {
        hdr = write_header(o, tag, channels, rate, 16, channels * 2, rate * channels * 2, 0, n, data_len);
        for (i = 0; i < n * channels; i++)
            wr16(o + hdr + 2 * i, (uint16_t)pcm[i]);
    } else if (tag == TAG_ALAW || tag == TAG_MULAW) {
        g711_state_t *s = g711_init(NULL, tag == TAG_ALAW ? G711_ALAW : G711_ULAW);
        hdr = write_header(o, tag, 1, 8000, 8, 1, 8000, 0, n, data_len);
        g711_encode(s, o + hdr, pcm, n);
        g711_free(s);
    } else {
        int frame = tag == TAG_GSM610 ? GSM_BLOCK_SAMPLES : G729_FRAME_SAMPLES;
        int16_t *buf;
        padded = (n + frame - 1) / frame * frame;
        buf = calloc(padded ? padded : 1, sizeof(int16_t));
        if (!buf) {
            free(o);
            return NULL;
        }
        memcpy(buf, pcm, n * sizeof(int16_t));
        if (tag == TAG_GSM610) {
            gsm0610_state_t *s = gsm0610_init(NULL, GSM0610_PACKING_WAV49);
            hdr = write_header(o, tag, 1, 8000, 0, GSM_BLOCK_BYTES, 1625, GSM_BLOCK_SAMPLES, n, data_len);
            gsm0610_encode(s, o + hdr, buf, padded);
            gsm0610_free(s);
        } else {
            bcg729EncoderChannelContextStruct *s = initBcg729EncoderChannel(0);
            uint8_t len;
            hdr = write_header(o, tag, 1, 8000, 0, G729_FRAME_BYTES, 1000, 0, n, data_len);
            for (i = 0; i < padded / G729_FRAME_SAMPLES; i++)
                bcg729Encoder(s, buf + i * G729_FRAME_SAMPLES, o + hdr + i * G729_FRAME_BYTES, &len);
            closeBcg729EncoderChannel(s);
        }
        free(buf);
    }
    *out_len = hdr + data_len + (data_len & 1);
    return o;
}

/* Per-instance results: GetDestBufferSize converts and keeps the image until ConvertBuffer copies it. */
typedef struct result { int id, tag; uint8_t *buf; uint32_t len; struct result *next; } result;
static result *results;
static pthread_mutex_t results_lock = PTHREAD_MUTEX_INITIALIZER;

/* Unlinks and returns the entry of `id` (caller holds the lock). */
static result *take(int id)
{
    result **p, *r;
    for (p = &results; *p; p = &(*p)->next)
        if ((*p)->id == id) {
            r = *p;
            *p = r->next;
            return r;
        }
    return NULL;
}

static void drop(result *r)
{
    if (r) {
        free(r->buf);
        free(r);
    }
}

int InitAcm(int instanceId)
{
    pthread_mutex_lock(&results_lock);
    drop(take(instanceId));
    pthread_mutex_unlock(&results_lock);
    return 0;
}

/* Converts the WAV image to format `formatTag`; returns the converted image's size, or -1. */
int GetDestBufferSize(int instanceId, uint16_t formatTag, const uint8_t *buffer, uint32_t bufferSize)
{
    wav_info w;
    uint32_t n, len;
    int16_t *pcm;
    uint8_t *out;
    result *r;
    if (parse_wav(buffer, bufferSize, &w) || !(pcm = decode(&w, &n)))
        return -1;
    out = encode(formatTag, pcm, n, w.channels, w.rate, &len);
    free(pcm);
    if (!out || !(r = malloc(sizeof *r))) {
        free(out);
        return -1;
    }
    r->id = instanceId;
    r->tag = formatTag;
    r->buf = out;
    r->len = len;
    pthread_mutex_lock(&results_lock);
    drop(take(instanceId));
    r->next = results;
    results = r;
    pthread_mutex_unlock(&results_lock);
    return (int)len;
}

/* Copies the image GetDestBufferSize made for this instance and tag into destBuffer
   (sized by the caller from that call); returns the bytes written, or -1. */
int ConvertBuffer(int instanceId, const uint8_t *srcBuffer, uint8_t *destBuffer, uint16_t formatTag)
{
    result *r;
    int len = -1;
    (void)srcBuffer;
    pthread_mutex_lock(&results_lock);
    r = take(instanceId);
    pthread_mutex_unlock(&results_lock);
    if (r && r->tag == formatTag && destBuffer) {
        memcpy(destBuffer, r->buf, r->len);
        len = (int)r->len;
    }
    drop(r);
    return len;
}

/* Duration in milliseconds of a WAV image (PCM, A-law, mu-law, GSM 6.10, G.729), or -1. */
int GetDuration(const uint8_t *buffer, uint32_t bufferSize)
{
    wav_info w;
    int64_t n;
    if (parse_wav(buffer, bufferSize, &w) || (n = wav_samples(&w)) < 0)
        return -1;
    return (int)(n * 1000 / w.rate);
}

/* Time-stretches headerless 16-bit mono 8 kHz PCM by `factor` (2.0 = twice as fast), pitch kept.
   Writes at most outputSize bytes and leaves the rest of outputBuf untouched; returns bytes written, or -1. */
int AdjustSpeed(const uint8_t *inputBuf, uint32_t inputSize, uint8_t *outputBuf, uint32_t outputSize, float factor)
{
    uint32_t n = inputSize / 2, max = outputSize / 2, got = 0;
    int16_t *in, *out, scratch[1024];
    sonicStream s;
    int k;
    if (!inputBuf || !outputBuf || !(factor > 0))
        return -1;
    in = malloc((n ? n : 1) * sizeof(int16_t));
    out = malloc((max ? max : 1) * sizeof(int16_t));
    s = sonicCreateStream(8000, 1);
    if (!in || !out || !s) {
        free(in);
        free(out);
        if (s)
            sonicDestroyStream(s);
        return -1;
    }
    memcpy(in, inputBuf, n * sizeof(int16_t));
    sonicSetSpeed(s, factor);
    sonicWriteShortToStream(s, in, (int)n);
    sonicFlushStream(s);
    while (got < max && (k = sonicReadShortFromStream(s, out + got, (int)(max - got))) > 0)
        got += k;
    while (sonicReadShortFromStream(s, scratch, 1024) > 0)
        ;
    sonicDestroyStream(s);
    memcpy(outputBuf, out, got * sizeof(int16_t));
    free(in);
    free(out);
    return (int)(got * 2);
}

/*
 * Stand-in for PertoChekSer.dll, the driver of the PertoCheck cheque printer on a serial port.
 * MitaLia (ImpressaoPertoCheckService) calls IniComm, EnvComm, RecComm and EndComm; under Mono
 * MitaLia.exe.config maps "PertoChekSer.dll" to this library (libPertoChekSer.so).
 * There is no device: the "printer" is the file named by the environment variable
 * PERTOCHECK_SAIDA. Every port opening, every command the printer accepts and every closing
 * is appended to it, one line each. Without the variable there is no printer and IniComm fails.
 *
 * Replies (RecComm): "%000" when the last command was accepted, "%900" (a code of this
 * stand-in) when it was not understood. Commands understood, as MitaLia sends them:
 *   !ddMMyy          date of issue
 *   #text            place of issue
 *   %text            payee
 *   $0<12 digits><3-digit bank code>   amount in cents; prints the cheque
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static FILE *impressora = NULL;
static const char *resposta = NULL;

static int digitos(const char *s, size_t n)
{
    for (size_t i = 0; i < n; i++)
        if (!isdigit((unsigned char)s[i]))
            return 0;
    return 1;
}

static int doisDigitos(const char *s)
{
    return (s[0] - '0') * 10 + (s[1] - '0');
}

/* "PORTA:BAUD,PARIDADE,BITS,PARADA", e.g. "COM1:9600,N,8,1" */
static int parametrosValidos(const char *p)
{
    const char *doisPontos = strchr(p, ':');
    if (doisPontos == NULL || doisPontos == p)
        return 0;
    const char *s = doisPontos + 1;
    size_t n = strspn(s, "0123456789");
    if (n == 0 || atol(s) <= 0 || s[n] != ',')
        return 0;
    s += n + 1;
    return (s[0] == 'N' || s[0] == 'E' || s[0] == 'O') && s[1] == ','
        && s[2] >= '5' && s[2] <= '8' && s[3] == ','
        && (s[4] == '1' || s[4] == '2') && s[5] == '\0';
}

static int comandoValido(const char *c)
{
    size_t n = strlen(c);
    switch (c[0])
    {
    case '!':
        if (n != 7 || !digitos(c + 1, 6))
            return 0;
        int dia = doisDigitos(c + 1), mes = doisDigitos(c + 3);
        return dia >= 1 && dia <= 31 && mes >= 1 && mes <= 12;
    case '#':
    case '%':
        return n > 1;
    case '$':
        return n == 2 + 12 + 3 && c[1] == '0' && digitos(c + 2, 15);
    default:
        return 0;
    }
}

int IniComm(const char *parametros)
{
    const char *arquivo = getenv("PERTOCHECK_SAIDA");
    if (impressora != NULL || arquivo == NULL || arquivo[0] == '\0' || parametros == NULL || !parametrosValidos(parametros))
        return 0;
    impressora = fopen(arquivo, "a");
    if (impressora == NULL)
        return 0;
    resposta = NULL;
    fprintf(impressora, "IniComm %s\n", parametros);
    fflush(impressora);
    return 1;
}

int EnvComm(const char *comando)
{
    if (impressora == NULL || comando == NULL)
        return 0;
    if (comandoValido(comando))
    {
        fprintf(impressora, "%s\n", comando);
        fflush(impressora);
        resposta = "%000";
    }
    else
        resposta = "%900";
    return 1;
}

/* buffer: at least 5 bytes (4 characters and the terminator) */
int RecComm(int timeout, char *buffer)
{
    (void)timeout;
    if (buffer == NULL)
        return 0;
    if (impressora == NULL || resposta == NULL)
    {
        buffer[0] = '\0';
        return 0;
    }
    strcpy(buffer, resposta);
    int aceito = strcmp(resposta, "%000") == 0;
    resposta = NULL;
    return aceito ? 1 : 0;
}

int EndComm(void)
{
    if (impressora == NULL)
        return 0;
    fprintf(impressora, "EndComm\n");
    fclose(impressora);
    impressora = NULL;
    resposta = NULL;
    return 1;
}

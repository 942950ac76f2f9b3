#!/usr/bin/env python3
"""A stand-in for the OpenAI, Gemini and OpenRouter HTTP APIs, for running and testing
PDFOrganizerWindows on a machine that cannot reach them. It listens on 127.0.0.1 only; start the
app with PDFSORT_AI_BASE_URL=http://127.0.0.1:PORT to send every AI request here.

    python3 stubs/ai_stub.py --port 8765 --openai-key sk-test --gemini-key gm-test \
        --openrouter-key or-test --model meta-llama/llama-3.3-70b-instruct

It answers the paths, headers and JSON shapes the app sends and parses (AiClassifierService and
the Settings Test buttons): chat and key-test requests for each provider. A key other than the
one it was started with gets 401; an OpenRouter model not named by --model gets 404, and one named
by --broken-model gets a 200 carrying {"error": ...}, as OpenRouter does when a model's upstream
fails. A chat answer is computed from the prompt: the category whose keywords the document text
contains most often. With --port 0 it picks a free port; the first line it prints is its address.
"""
import argparse, json, re
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

# (category, subcategory, keywords); the names are the app's English folder names, which it
# accepts in every interface language.
RULES = [
    ("Finance", "Invoices", ["invoice", "amount due", "payment", "rechnung", "счёт", "factura"]),
    ("Medical", "Diagnoses", ["patient", "diagnosis", "clinic", "blood", "befund", "диагноз"]),
    ("Legal", "Contracts", ["contract", "agreement", "parties", "vertrag", "договор", "contrato"]),
    ("Insurance", None, ["insurance", "policyholder", "versicherung", "страхов"]),
    ("Education", "Certificates", ["certificate", "course", "diploma", "zertifikat"]),
    ("Travel", None, ["flight", "boarding pass", "hotel", "itinerary"]),
]

CHAT = {"/v1/chat/completions": "openai", "/api/v1/chat/completions": "openrouter",
        "/v1beta/models/gemini-3.6-flash:generateContent": "gemini"}
MODELS = {"/v1/models": "openai", "/api/v1/models": "openrouter", "/v1beta/models": "gemini"}


def classify(prompt):
    # The app puts the document text between its "Текст документа" header and "ВАЖНЫЕ ПРАВИЛА".
    m = re.search(r"Текст документа[^\n]*\n(.*?)\nВАЖНЫЕ ПРАВИЛА", prompt, re.S)
    text = m.group(1).lower() if m else ""
    hits, cat, sub = max(((sum(text.count(k) for k in kws), cat, sub) for cat, sub, kws in RULES),
                         key=lambda h: h[0])
    if hits == 0:
        return {"category": "Other", "subcategory": None, "confidence": 0.1}
    return {"category": cat, "subcategory": sub, "confidence": round(min(0.5 + 0.1 * hits, 0.95), 2)}


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # keep-alive, as the real services: every reply has a Content-Length

    def reply(self, status, body):
        data = json.dumps(body, ensure_ascii=False).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, message):
        self.reply(status, {"error": {"code": status, "message": message}})

    def handle_request(self, routes):
        # The body is read first, so a refusal leaves none of it in the kept-alive connection.
        raw = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        url = urlsplit(self.path)
        provider = routes.get(url.path)
        if provider is None:
            return self.error(404, f"no such path: {self.command} {url.path}")
        if provider == "gemini":  # X-goog-api-key header, or ?key= in the key test
            sent = self.headers.get("X-goog-api-key") or parse_qs(url.query).get("key", [""])[0]
        else:
            sent = self.headers.get("Authorization", "").removeprefix("Bearer ")
        if sent != KEYS[provider]:
            return self.error(401, "Incorrect API key provided")
        if routes is MODELS:
            return self.reply(200, {"data": [{"id": m} for m in ARGS.model]})
        try:
            body = json.loads(raw)
            prompt = (body["contents"][0]["parts"][0]["text"] if provider == "gemini"
                      else body["messages"][0]["content"])
        except (ValueError, KeyError, IndexError, TypeError) as e:
            return self.error(400, f"malformed request body: {e!r}")
        answer = json.dumps(classify(prompt), ensure_ascii=False)
        if provider == "gemini":
            return self.reply(200, {"candidates": [{"content": {"role": "model", "parts": [{"text": answer}]}}]})
        model = body.get("model")
        if provider == "openrouter" and model in ARGS.broken_model:
            return self.reply(200, {"error": {"code": 502, "message": f"upstream provider for {model} failed"}})
        if provider == "openrouter" and model not in ARGS.model:
            return self.error(404, f"model {model} not found")
        self.reply(200, {"model": model, "choices": [
            {"index": 0, "message": {"role": "assistant", "content": answer}, "finish_reason": "stop"}]})

    def do_GET(self):
        self.handle_request(MODELS)

    def do_POST(self):
        self.handle_request(CHAT)


if __name__ == "__main__":
    p = argparse.ArgumentParser(description="Stand-in for the OpenAI / Gemini / OpenRouter APIs")
    p.add_argument("--port", type=int, default=8765)
    p.add_argument("--openai-key", required=True)
    p.add_argument("--gemini-key", required=True)
    p.add_argument("--openrouter-key", required=True)
    p.add_argument("--model", action="append", default=[], help="an OpenRouter model it knows (repeatable)")
    p.add_argument("--broken-model", action="append", default=[], help="an OpenRouter model whose upstream fails")
    ARGS = p.parse_args()
    KEYS = {"openai": ARGS.openai_key, "gemini": ARGS.gemini_key, "openrouter": ARGS.openrouter_key}
    server = ThreadingHTTPServer(("127.0.0.1", ARGS.port), Handler)
    print(f"http://127.0.0.1:{server.server_address[1]}", flush=True)
    server.serve_forever()

// Stand-in for the Stripe API, for local runs and tests only. It answers just the two calls
// StripeAppService makes (POST /v1/customers, POST /v1/charges), computing each answer from the
// request. Every charge comes back unpaid; only a test's own call to POST /test/pay-next marks the
// next charge paid. No dependencies: node stubs/stripe/server.js [port]
const http = require("http");
const crypto = require("crypto");

const port = Number(process.argv[2] || process.env.STRIPE_STUB_PORT || 12111);
let payNext = false;
let charges = 0;

function send(res, status, body) {
  res.writeHead(status, { "Content-Type": "application/json" });
  res.end(JSON.stringify(body));
}

http.createServer((req, res) => {
  let raw = "";
  req.on("data", (chunk) => (raw += chunk));
  req.on("end", () => {
    const form = Object.fromEntries(new URLSearchParams(raw));
    const auth = req.headers.authorization || "";
    if (!req.url.startsWith("/test/") && !auth.startsWith("Bearer ")) {
      return send(res, 401, { error: { type: "invalid_request_error", message: "No API key provided." } });
    }
    if (req.method === "POST" && req.url === "/v1/customers") {
      const id = "cus_" + crypto.createHash("sha256").update(String(form.email)).digest("hex").slice(0, 14);
      return send(res, 200, { id, object: "customer", email: form.email || null, name: form.name || null });
    }
    if (req.method === "POST" && req.url === "/v1/charges") {
      const amount = Number(form.amount);
      if (!form.amount || !Number.isInteger(amount) || amount <= 0 || !form.currency) {
        return send(res, 400, { error: { type: "invalid_request_error", message: "Amount and currency are required." } });
      }
      const paid = payNext;
      payNext = false;
      charges += 1;
      return send(res, 200, {
        id: "ch_" + String(charges).padStart(10, "0"),
        object: "charge",
        amount,
        currency: form.currency,
        customer: form.customer || null,
        description: form.description || null,
        receipt_email: form.receipt_email || null,
        paid,
        status: paid ? "succeeded" : "pending",
      });
    }
    if (req.method === "POST" && req.url === "/test/pay-next") {
      payNext = true;
      return send(res, 200, { payNext });
    }
    send(res, 404, { error: { type: "invalid_request_error", message: "Unrecognized request URL." } });
  });
}).listen(port, "127.0.0.1", () => console.log(`stripe stand-in on 127.0.0.1:${port}`));

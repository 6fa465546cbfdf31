#!/usr/bin/env python3
"""Stand-in for the shop's online ERP server and for the card-terminal (Fattmerchant) service.

Neither real server can be had here. This small HTTP server listens on a loopback port, keeps its own
data (loaded from stubs/data/erp.json, changed only in memory) and computes every reply from that data
and the request. ERP endpoints live under /api/, the files it serves under /files/ and the
card-terminal service under /fattmerchant/. It is no payment service: charges are approved as queued.

    python3 stubs/erp_server.py --port 8765 [--data stubs/data/erp.json]
"""
import argparse
import email.parser
import hashlib
import io
import json
import os
import random
import shutil
import signal
import sys
import tempfile
import threading
import uuid
import zipfile
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
TIME_FORMAT = "%Y-%m-%d %H:%M:%S"

# Reply section name -> data list, as the register reads fetch_basic_information.
BASIC_SECTIONS = {
    "Brands": "brands", "Companies": "companies", "Currencies": "currencies",
    "CreditCardAccounts": "creditCardAccounts", "DiscountsMatrix": "discounts", "MixAndMatch": "mixAndMatch",
    "LoyaltyCards": "loyaltyCards", "Groups": "groups", "LocalPOSPaymentOptions": "paymentOptions",
    "LocalPOSPaymentSettings": "paymentSettings", "LocalPOSPermissions": "permissions", "References": "references",
    "Salesmen": "salesmen", "StockParameters": "stockParameters", "SubGroups": "subGroups", "Users": "users",
    "UsersProfiles": "userProfiles", "Warehouses": "warehouses", "Zones": "zones", "CashoutAccounts": "cashoutAccounts",
}
SETUP_SECTIONS = ["Brands", "Currencies", "CreditCardAccounts", "DiscountsMatrix", "Groups", "LocalPOSPaymentOptions",
                  "LocalPOSPaymentSettings", "LocalPOSPermissions", "Salesmen", "StockParameters", "SubGroups",
                  "CashoutAccounts"]
# Parts of an uploaded data-sync zip whose accepted rows are echoed back for the register to mark synced.
ECHOED_PARTS = ["smvtheaders", "cashouts", "nonscannableitems"]


def public(record):
    """A record as the register sees it: keys starting with _ stay on the server."""
    return {k: v for k, v in record.items() if not k.startswith("_")}


def text(value):
    """Nested values travel as JSON text inside the reply's strings."""
    return value if isinstance(value, str) else json.dumps(value)


def number(value, default=0.0):
    """A decimal as a server reads it: "12,5" is no number."""
    try:
        return float(str(value))
    except ValueError:
        return default


def integer(value):
    return int(number(value))


class Store:
    def __init__(self, data_path):
        with open(data_path) as f:
            self.data = json.load(f)
        self.lock = threading.Lock()
        self.files = tempfile.mkdtemp(prefix="erp-stand-in-%d-" % os.getpid())
        self.version = 1
        for kind in ("clients", "items"):
            for record in self.data[kind]:
                record["_version"] = 1
        self.seen = {}          # (kind, company, warehouse, register) -> version last sent
        self.received = {}      # data-sync part -> {id: row}
        self.payments = {}      # card payments pushed by the register
        self.charges = []       # card-terminal charges, oldest first
        self.shifts = {s["shift"]: dict(s) for s in self.data.get("shifts", [])}

    def of_company(self, kind, company):
        return [r for r in self.data[kind] if r.get("company_id", company) == company]

    def find(self, kind, **match):
        return next((r for r in self.data[kind] if all(str(r.get(k)) == str(v) for k, v in match.items())), None)

    def next_id(self, kind):
        return max([r["id"] for r in self.data[kind]] + [0]) + 1

    def changed_since_last_ask(self, kind, company, query):
        key = (kind, company, query.get("warehouse_id", ""), query.get("registerNumber", ""))
        last = self.seen.get(key, 0)
        self.seen[key] = self.version
        return [r for r in self.of_company(kind.split(":")[0], company) if r["_version"] > last]

    def touch(self, record):
        self.version += 1
        record["_version"] = self.version

    def sections(self, names, company):
        reply = {}
        for name in names:
            rows = [public(r) for r in self.of_company(BASIC_SECTIONS[name], company)]
            if name == "LocalPOSPermissions" and not rows:
                reply[name] = ""
            else:
                reply[name] = text(rows)
        return reply


class Handler(BaseHTTPRequestHandler):
    store = None

    def log_message(self, *args):
        pass

    def do_GET(self):
        self.handle_request("GET")

    def do_POST(self):
        self.handle_request("POST")

    def handle_request(self, method):
        url = urlsplit(self.path)
        self.query_pairs = parse_qsl(url.query, keep_blank_values=True)
        query = dict(self.query_pairs)
        form, files = self.read_body() if method == "POST" else ({}, {})
        params = dict(query, **form)
        parts = [p for p in url.path.split("/") if p]
        try:
            with self.store.lock:
                if parts[:1] == ["files"]:
                    return self.send_file(parts[1:])
                if parts[:1] == ["api"]:
                    status, reply = self.erp(method, parts[1:], params, files)
                elif parts[:1] == ["fattmerchant"]:
                    status, reply = self.fattmerchant(method, parts[1:], params)
                else:
                    status, reply = 404, {"error": "not found"}
        except (KeyError, ValueError, IndexError) as error:
            status, reply = 400, {"error": repr(error)}
        self.send_json(status, reply)

    def read_body(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        content_type = self.headers.get("Content-Type", "")
        if content_type.startswith("multipart/form-data"):
            message = email.parser.BytesParser().parsebytes(
                b"Content-Type: " + content_type.encode() + b"\r\n\r\n" + body)
            form, files = {}, {}
            for part in message.get_payload():
                name = part.get_param("name", header="content-disposition")
                if part.get_param("filename", header="content-disposition") is not None:
                    files[name] = part.get_payload(decode=True)
                else:
                    form[name] = part.get_payload(decode=True).decode()
            return form, files
        return dict(parse_qsl(body.decode(), keep_blank_values=True)), {}

    def send_json(self, status, reply):
        body = json.dumps(reply).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def send_file(self, parts):
        folder = {"images": self.store.files, "logos": os.path.join(HERE, "data")}.get(parts[0])
        path = os.path.join(folder, os.path.basename(parts[1])) if folder and len(parts) == 2 else ""
        if not os.path.isfile(path):
            return self.send_json(404, {"error": "not found"})
        with open(path, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "application/octet-stream")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def root_url(self):
        return "http://%s:%d/" % self.server.server_address[:2]

    # ---- ERP ------------------------------------------------------------------------------------

    def erp(self, method, parts, params, files):
        s = self.store
        route = "/".join(parts[:2])
        company = integer(parts[2]) if len(parts) > 2 and parts[2].isdigit() else integer(self.headers.get("cid", 0))
        if route == "activation":
            return 200, self.activate(params)
        if route == "data_sync/fetch_basic_information":
            reply = s.sections(BASIC_SECTIONS, company)
            company_record = s.find("companies", id=company) or {}
            if "_prizeItemsSubGroups" in company_record:
                reply["PrizeItemsSubGroups"] = text(company_record["_prizeItemsSubGroups"])
            return 200, reply
        if route in ("data_sync/fetch_clients", "data_sync/fetch_items"):
            return 200, [public(r) for r in s.changed_since_last_ask(parts[1][6:], company, params)]
        if route == "data_sync/fetch_items_images":
            return 200, self.items_images(company, params)
        if route == "data_sync/remove_items_images_file":
            path = os.path.join(s.files, os.path.basename(parts[3]))
            removed = os.path.isfile(path)
            if removed:
                os.remove(path)
            return 200, {"success": "1" if removed else "0"}
        if route == "data_sync/fetch_company_logo_url":
            logo = (s.find("companies", id=company) or {}).get("_logo")
            if not logo:
                return 200, {"logoExists": "0"}
            with open(os.path.join(HERE, "data", logo), "rb") as f:
                md5 = hashlib.md5(f.read()).hexdigest()
            return 200, {"logoExists": "1", "logoURL": self.root_url() + "files/logos/" + logo, "fileMd5Hash": md5}
        if route == "data_sync/save_register_sales":
            return 200, self.save_sales(params, files.get("DataSync_%d" % company))
        if route == "data_sync/fetch_giftcard_balance":
            card = s.find("giftCards", cardNumber=params.get("cardNumber"), currency=params.get("currency"))
            return 200, public(card) if card else {}
        if route == "data_sync/is_giftcard_sold":
            card = s.find("giftCards", cardNumber=params.get("cardNumber"))
            return 200, {"exists": "True" if card and card.get("_sold") else "False"}
        if route == "data_sync/add_giftcard_payment":
            return 200, self.gift_card_payment(params)
        if route == "data_sync/pos_shift_inventory":
            return 200, self.shift_inventory(params)
        if route == "reports/pos_shift_negative_inventory_by_warehouse":
            return 200, self.negative_inventory(params.get("shift"))
        if route == "clients/save_cash_client":
            return 200, self.save_cash_client(params)
        if route == "clients/save_discount_matrix":
            return 200, self.save_discount(params)
        if route == "clients/delete_discount_matrix":
            discount = s.find("discounts", id=integer(params.get("id", 0)))
            if discount:
                s.data["discounts"].remove(discount)
            return 200, {"success": "1" if discount else "0"}
        if route == "cc_payments/push_payment":
            return 200, self.push_payment(params)
        if route == "cc_payments/fetch_payment":
            payment = s.payments.get(params.get("id"))
            return 200, payment if payment and payment["pUID"] == params.get("pUID") else {"id": "0"}
        if route == "setup/fetch_users":
            return 200, s.sections(["Users", "UsersProfiles", "LocalPOSPermissions"], company)
        if route == "setup/settings_basic_info":
            reply = {name: text([public(r) for r in s.data[BASIC_SECTIONS[name]]])
                     for name in ("Companies", "References", "Warehouses", "Zones")}
            reply["CashGroups"] = text([public(c) for c in s.data["clients"] if c.get("type") == "Cr"])
            return 200, reply
        if route == "setup/fetch_cash_clients":
            group = integer(parts[2])
            return 200, [public(c) for c in s.data["clients"] if c["client_id"] == group and c.get("type") != "Cr"]
        if route == "setup/basic_information":
            return 200, s.sections(SETUP_SECTIONS, company)
        if route in ("setup/fetch_clients", "setup/fetch_items"):
            return 200, [public(r) for r in s.of_company(parts[1][6:], company)]
        if route == "testing_only/echo":
            return 200, {"getData": "\\n".join("%s=%s" % pair for pair in self.query_pairs)}
        return 404, {"error": "unknown end point " + route}

    def activate(self, params):
        username = params.get("cashRegister[username]", "")
        if not username:
            return {"success": "0", "errors": text({"username": "The <strong>Username</strong> field is required."})}
        user = self.store.find("users", name=username)
        if not user or user["_password"] != params.get("cashRegister[password]"):
            return {"success": "0", "banned": "0"}
        if user.get("_banned"):
            return {"success": "0", "banned": "1"}
        registers = self.store.of_company("registers", user["company_id"])
        wanted = params.get("existingPosSettings[register_number]", "")
        register = next((r for r in registers if str(r["register_number"]) == wanted), registers[0])
        register["_machineFp"] = params.get("cashRegister[machineFp]", "")
        return {"success": "1", "isActive": "1", "posSettings": text(public(register))}

    def items_images(self, company, params):
        s = self.store
        changed = [i for i in s.changed_since_last_ask("items:images", company, params) if i.get("image")]
        reply = {"itemImages": text({str(i["id"]): i["image"] for i in changed}), "numberOfImages": str(len(changed))}
        if changed:
            file_name = "items_images_%d_%s.zip" % (company, uuid.uuid4().hex[:8])
            with zipfile.ZipFile(os.path.join(s.files, file_name), "w") as archive:
                for item in changed:
                    archive.write(os.path.join(HERE, "data", "images", item["image"]), item["image"])
            reply.update({"fileName": file_name, "fileURL": "files/images/"})
        return reply

    def save_sales(self, params, zip_bytes):
        flagged = [k[9:-1] for k, v in params.items() if k.startswith("zipFiles[") and v == "1"]
        reply, processed = {}, []
        archive = zipfile.ZipFile(io.BytesIO(zip_bytes)) if zip_bytes else None
        for part in flagged:
            if archive is None or part + ".txt" not in archive.namelist():
                continue
            rows = [r for r in json.loads(archive.read(part + ".txt")) if r.get("id") is not None]
            self.store.received.setdefault(part, {}).update({str(r["id"]): r for r in rows})
            processed.append(part)
            if part in ECHOED_PARTS:
                reply[part] = text([{"id": str(r["id"])} for r in rows])
            elif part == "shifts":
                reply[part] = text([int(r["id"]) for r in rows])
        reply["processedFiles"] = ", ".join(processed)
        return reply

    def gift_card_payment(self, params):
        s = self.store
        card = s.find("giftCards", cardNumber=params.get("cardNumber"))
        currency = s.find("currencies", id=integer(params.get("currency_id", 0)))
        amount = number(params.get("cardAmount"))
        if not card or not currency or currency["name"] != card["currency"]:
            return {"Error": text({"amount": "No gift card with this number in this currency"})}
        if amount <= 0 or amount > card["balance"]:
            return {"Error": text({"amount": "The amount must be above zero and at most the card balance of %.2f"
                                   % card["balance"]})}
        card["balance"] = round(card["balance"] - amount, 2)
        payment = {"id": len(s.received.setdefault("giftCardPayments", {})) + 1, "cardNumber": card["cardNumber"],
                   "client_id": integer(params.get("client_id", 0)), "amount": amount,
                   "currency_id": currency["id"], "balance": card["balance"]}
        s.received["giftCardPayments"][str(payment["id"])] = payment
        return {"Card": text(public(card)), "CardPayment": text(payment)}

    def save_cash_client(self, params):
        s = self.store
        fields = {k[7:-1]: v for k, v in params.items() if k.startswith("client[")}
        if not fields.get("name", "").strip():
            return {"success": "0", "errors": text({"name": "is required"})}
        client = s.find("clients", id=integer(fields.get("id", 0)))
        if client is None:
            client = {"id": s.next_id("clients"), "company_id": integer(self.headers.get("cid", 0))}
            s.data["clients"].append(client)
        for key in ("name", "add1", "phone1", "phone2", "email", "financialRegistrationNumber"):
            client[key] = fields.get(key, "")
        for key in ("client_id", "salesman_id", "reference_id", "priority"):
            client[key] = integer(fields.get(key, 0))
        client["limit"], client["comm"] = number(fields.get("limit", 0)), number(fields.get("comm", 0))
        s.touch(client)
        reply = {"success": "1", "client": text(public(client))}
        card_number = params.get("loyaltyCard[cardNbr]", "")
        if card_number:
            card = s.find("loyaltyCards", cardNbr=card_number)
            if card and card["client_id"] != client["id"]:
                reply["card"] = text({"success": "0", "errors": text({"cardNbr": "is given to another client"})})
            else:
                if card is None:
                    card = {"id": s.next_id("loyaltyCards"), "cardNbr": card_number, "company_id": client["company_id"]}
                    s.data["loyaltyCards"].append(card)
                card.update({"client_id": client["id"], "isActive": integer(params.get("loyaltyCard[isActive]", 0))})
                reply["card"] = text({"success": "1", "data": text(public(card))})
        return reply

    def save_discount(self, params):
        s = self.store
        fields = {k[9:-1]: v for k, v in params.items() if k.startswith("discount[")}
        errors = {}
        if not s.find("items", id=integer(fields.get("item_id", 0))):
            errors["item_id"] = "is not a known item"
        if not 0 <= number(fields.get("discount", 0)) <= 100:
            errors["discount"] = "must be between 0 and 100"
        if errors:
            return {"success": "0", "errors": text(errors)}
        discount = s.find("discounts", id=integer(fields.get("id", 0)))
        if discount is None:
            discount = {"id": s.next_id("discounts")}
            s.data["discounts"].append(discount)
        discount.update({"company_id": integer(fields.get("company_id", 0)),
                         "fromDateInt": integer(fields.get("fromDate", 0)), "toDateInt": integer(fields.get("toDate", 0)),
                         "item_id": integer(fields["item_id"]), "itemCode": params.get("searchItemCode", ""),
                         "client_id": integer(fields.get("client_id", 0)),
                         "cash_client_id": integer(fields.get("cash_client_id", 0)),
                         "discount": number(fields.get("discount", 0)), "sellingPrice": number(fields.get("sellingPrice", 0))})
        return {"success": "1", "discount": text(discount)}

    def shift_inventory(self, params):
        s = self.store
        item = s.find("items", id=integer(params.get("item_id", 0)))
        if not item:
            return {"success": "0", "Error": "Item %s is not known" % params.get("item_id")}
        warehouse = str(integer(params.get("warehouse_id", 0)))
        qoh = item["_qoh"].get(warehouse, 0) - number(params.get("qty"))
        item["_qoh"][warehouse] = qoh
        s.shifts.setdefault(params.get("shift"), {"shift": params.get("shift"), "warehouse_id": int(warehouse)})
        return {"success": "1", "qoh": str(qoh)}

    def negative_inventory(self, shift_name):
        shift = self.store.shifts.get(shift_name)
        if not shift:
            return {}
        warehouse = str(shift["warehouse_id"])
        rows = [{"item_id": i["id"], "name": i["name"], "qoh": i["_qoh"][warehouse]}
                for i in self.store.data["items"] if i["_qoh"].get(warehouse, 0) < 0]
        return {"shift": text({k: str(v) for k, v in shift.items()}), "shiftNegativeInventory": text({"Table0": rows})}

    def push_payment(self, params):
        amount = number(params.get("amount"))
        if amount <= 0:
            return {"errors": text({"amount": "must be above zero"})}
        payment = {"id": str(len(self.store.payments) + 1), "pUID": uuid.uuid4().hex, "status": "COMPLETED",
                   "provider": params.get("provider", ""), "amount": str(amount),
                   "tipsAmount": str(number(params.get("tipsAmount"))), "mvtNumber": params.get("mvtNumber", "")}
        self.store.payments[payment["id"]] = payment
        return payment

    # ---- card terminals (Fattmerchant) ----------------------------------------------------------

    def fattmerchant(self, method, parts, params):
        s = self.store
        route = "/".join(parts)
        if route == "terminal/register":
            return 200, s.data["terminals"]
        if route == "terminal/charge/queue" and method == "POST":
            return self.queue_charge(params)
        if route == "transaction":
            total = number(params.get("total"), None)
            since = datetime.strptime(params["startDate"], TIME_FORMAT) if params.get("startDate") else datetime.min
            found = [c for c in reversed(s.charges) if (total is None or c["total"] == total)
                     and datetime.strptime(c["created_at"], TIME_FORMAT) >= since]
            found.sort(key=lambda c: c["created_at"], reverse=params.get("order", "DESC").upper() == "DESC")
            return 200, {"from": 1 if found else 0, "to": len(found), "total": len(found),
                         "data": [{k: c[k] for k in ("id", "success", "message", "response")} for c in found]}
        if parts[:1] == ["transaction"] and len(parts) == 2:
            charge = next((c for c in s.charges if c["id"] == parts[1]), None)
            if charge is None:
                return 404, {}
            return 200, {k: str(charge[k]) for k in ("id", "success", "message", "total", "tax", "subtotal", "invoiceId",
                                                      "printReceipt", "register")}
        return 404, {"error": "unknown end point " + route}

    def queue_charge(self, params):
        problems = []
        if not any(t["id"] == params.get("register") for t in self.store.data["terminals"]):
            problems.append("register: The selected register is invalid.")
        total = number(params.get("total"))
        if total <= 0:
            problems.append("total: The total must be greater than 0.")
        if problems:
            return 422, {"success": "false", "message": "The given data was invalid.", "validation": " ".join(problems)}
        charge = {"id": str(uuid.uuid4()), "total": total, "tax": number(params.get("meta[tax]")),
                  "subtotal": number(params.get("meta[subtotal]")), "invoiceId": params.get("meta[invoiceId]", ""),
                  "printReceipt": params.get("printReceipt", ""), "register": params["register"],
                  "created_at": datetime.now().strftime(TIME_FORMAT), "success": "true", "message": "Charge approved",
                  "response": {"AuthCode": "%06d" % random.randint(0, 999999),
                               "PNRef": uuid.uuid4().hex[:12].upper(), "Message": "APPROVED"}}
        self.store.charges.append(charge)
        return 200, {k: charge[k] for k in ("id", "success", "message")}


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--data", default=os.path.join(HERE, "data", "erp.json"))
    args = parser.parse_args()
    Handler.store = Store(args.data)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        server.serve_forever()
    finally:
        shutil.rmtree(Handler.store.files, ignore_errors=True)


if __name__ == "__main__":
    main()

#!/usr/bin/env python3
"""Náhrada serveru www.filmsubs.example/program/ (jen pro tento stroj): current.ver, login.php,
xmlsearch.php a stahnout.php, odpovídá ze souborů vedle sebe. Poslouchá na 127.0.0.1:<port>,
programy na něj míří jako na HTTP proxy (http_proxy=http://127.0.0.1:<port>), cesta se bere z URL."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from pathlib import Path
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape

DATA = Path(__file__).parent


def titulky():
    """(MainId, release, soubor) pro každé titulky/<MainId>_<release>.srt"""
    for soubor in sorted((DATA / "titulky").glob("*.srt")):
        main_id, release = soubor.stem.split("_", 1)
        yield main_id, release, soubor


class Filmsubs(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        if url.path == "/program/current.ver":
            odpoved = (DATA / "current.ver").read_bytes()
        elif url.path == "/program/login.php":
            ucty = [radek.split(";") for radek in (DATA / "ucty.txt").read_text(encoding="utf-8").splitlines() if radek]
            typ = [t for login, heslo, t in ucty if (login, heslo) == (q.get("Login"), q.get("Password"))]
            odpoved = (typ[0] if typ else "10").encode()
        elif url.path == "/program/xmlsearch.php":
            hledany = q.get("ARelease", "").lower()
            nalezene = sorted((t for t in titulky() if hledany in t[1].lower() or t[1].lower() in hledany),
                              key=lambda t: t[1].lower() != hledany)
            odpoved = ("<Hledani>" + "".join("<Titulky><MainId>%s</MainId><Nazev>%s</Nazev></Titulky>" % (i, escape(r))
                                             for i, r, _ in nalezene) + "</Hledani>").encode("utf-8")
        elif url.path == "/program/stahnout.php":
            soubor = [s for i, _, s in titulky() if i == q.get("titulky")]
            odpoved = soubor[0].read_text(encoding="utf-8").encode("windows-1250") if soubor else b"99"
        else:
            return self.send_error(404)
        self.send_response(200)
        self.send_header("Content-Length", str(len(odpoved)))
        self.end_headers()
        self.wfile.write(odpoved)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Filmsubs).serve_forever()

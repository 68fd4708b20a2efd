#!/usr/bin/env python3
"""Stand-in for the two servers that VisualValoLamdaSej calls and that can't be had here: the
ePMSI platform and the valorisation server. It is not either real server, only a small replacement
bound to 127.0.0.1 that serves what its data folder holds.

    python3 stubs/serveurs.py PORT DATA_FOLDER

DATA_FOLDER/epmsi/<Finess>.<Annee>.<Periode>.zip   the validated deposit of an establishment for a
    period: GET /epmsi?Finess=..&Annee=..&Periode=..&Champ=..&Statut=..&Type=.. answers its MD5
    (hex) as text, an empty body when the folder holds none.
DATA_FOLDER/valorisation/<Etab>.<An>.<Mois>.txt   the valorisation file: GET
    /telechargement?An=..&Mois=..&Etab=.. answers a zip of it made on the fly, the body KO when the
    folder holds none.
Requests sent to it as a proxy (absolute address in the request line) are answered the same way.
"""
import hashlib, io, os, sys, zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

DONNEES = None


def plateforme_epmsi(q):
    depot = os.path.join(DONNEES, 'epmsi', '%s.%s.%s.zip' % (q['Finess'], q['Annee'], q['Periode']))
    if not os.path.isfile(depot):
        return b''
    with open(depot, 'rb') as f:
        return hashlib.md5(f.read()).hexdigest().encode()


def serveur_valorisation(q):
    fichier = os.path.join(DONNEES, 'valorisation', '%s.%s.%s.txt' % (q['Etab'], q['An'], q['Mois']))
    if not os.path.isfile(fichier):
        return b'KO'
    tampon = io.BytesIO()
    with zipfile.ZipFile(tampon, 'w', zipfile.ZIP_DEFLATED) as z:
        z.write(fichier, os.path.basename(fichier))
    return tampon.getvalue()


class Requete(BaseHTTPRequestHandler):
    def do_GET(self):
        adresse = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(adresse.query).items()}
        try:
            if adresse.path == '/epmsi':
                corps, type_ = plateforme_epmsi(q), 'text/plain'
            elif adresse.path == '/telechargement':
                corps, type_ = serveur_valorisation(q), 'application/zip'
            else:
                self.send_error(404)
                return
        except KeyError as e:
            self.send_error(400, 'parametre manquant: %s' % e)
            return
        self.send_response(200)
        self.send_header('Content-Type', type_)
        self.send_header('Content-Length', str(len(corps)))
        self.end_headers()
        self.wfile.write(corps)


if __name__ == '__main__':
    port, DONNEES = int(sys.argv[1]), sys.argv[2]
    ThreadingHTTPServer(('127.0.0.1', port), Requete).serve_forever()

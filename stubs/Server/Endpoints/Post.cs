// Stand-in for the app's back-end: posts and likes.
using System;
using System.Collections.Generic;
using System.Linq;
using BarberBooking.Domain.JSONModel;
using BarberBooking.Domain.Models;
using Microsoft.AspNetCore.Builder;

namespace BarberBooking.Server
{
    public static class Posts
    {
        const int PerPagina = 10;

        public static void Map(WebApplication app)
        {
            // A post on the board of the caller's shop; its image is stored and its URL kept in Contenuto.
            Api.Protetto(app, "POST", "/post/", r =>
            {
                var richiesta = r.Leggi<AddPostModel>();
                var bottega = Checkout.Gestita(r);
                if (richiesta?.ContenutoPost == null || richiesta.ContenutoPost.Length == 0) return Api.Stato(400);
                if (bottega == null) return Api.Stato(403);
                string url = r.SalvaImmagine(richiesta.ContenutoPost);
                if (url == null) return Api.Stato(413);
                Store.Db.Posts.Add(new Post
                {
                    Id = Store.NuovoId(),
                    DataPubblicazione = DateTime.Now,
                    UsernameBottega = bottega.Username,
                    UsernameBarbiere = r.Utente.Username,
                    NomeServizio = richiesta.Post?.NomeServizio,
                    Contenuto = url,
                    MiPiaceUsername = new List<string>(),
                    Commenti = new List<Commento>()
                });
                return Api.Ok();
            });

            // Only its author or its shop deletes a post.
            Api.Protetto(app, "DELETE", "/post/", r =>
            {
                var post = Trova(r);
                if (post == null) return Api.Stato(404);
                if (post.UsernameBarbiere != r.Utente.Username && post.UsernameBottega != r.Utente.Username) return Api.Stato(403);
                Store.Db.Posts.Remove(post);
                return Api.Ok();
            });

            // The shop's posts, newest first, a page at a time from Skip.
            Api.Protetto(app, "POST", "/post/get", r =>
            {
                var richiesta = r.Leggi<GetPostsModel>();
                if (richiesta == null) return Api.Stato(400);
                return Api.Ok(Store.Db.Posts.Where(x => x.UsernameBottega == richiesta.Bottega).OrderByDescending(x => x.DataPubblicazione)
                    .Skip(Math.Max(richiesta.Skip, 0)).Take(PerPagina).ToList());
            });

            Api.Protetto(app, "POST", "/post/like", r =>
            {
                var post = Trova(r);
                if (post == null) return Api.Stato(404);
                if (!post.MiPiaceUsername.Contains(r.Utente.Username)) post.MiPiaceUsername.Add(r.Utente.Username);
                return Api.Ok();
            });

            Api.Protetto(app, "DELETE", "/post/like", r =>
            {
                var post = Trova(r);
                if (post == null) return Api.Stato(404);
                post.MiPiaceUsername.Remove(r.Utente.Username);
                return Api.Ok();
            });
        }

        /// <summary>The post whose id is the body.</summary>
        static Post Trova(Richiesta r)
        {
            string id = r.Leggi<string>();
            return Store.Db.Posts.Find(x => x.Id == id);
        }
    }
}

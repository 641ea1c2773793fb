; The point-cloud tools, EN.
(princ)
